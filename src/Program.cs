/*
 * Loads the receipt named by the first command-line argument and opens the main window for it. If
 * no argument is given, or if loading fails, the exception message is shown and the program exits
 * without opening a window.
 */
using System;
using System.Windows.Forms;

namespace 预填单程序
{
    static class Program
    {
        /// <summary>
        /// 程序入口：第一个命令行参数为单据名称
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            ReceiptInfo receipt;
            try
            {
                receipt = new ReceiptInfo(args[0]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "预填单程序");
                return;
            }
            Application.Run(new MainForm(receipt));
        }
    }
}
