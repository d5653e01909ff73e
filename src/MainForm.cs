/*
 * Builds one label and one input per receipt item, copies the inputs back into the receipt by item
 * name, and prints it. Inputs are kept in _InputList in ItemList order, so index i pairs with
 * ItemList[i] when printing. The config dialog edits this same ReceiptInfo instance, so layout
 * changes apply to the next print without reloading.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace 预填单程序
{
    /// <summary>
    /// 主窗口：填写单据要素并打印
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// 单据信息
        /// </summary>
        private ReceiptInfo _Receipt;
        /// <summary>
        /// 要素输入框，与单据元素列表一一对应
        /// </summary>
        private List<Control> _InputList;

        /// <summary>
        /// 构造函数【每个要素一行：名称和输入框】
        /// </summary>
        /// <param name="receipt">单据信息</param>
        public MainForm(ReceiptInfo receipt)
        {
            _Receipt = receipt;
            _InputList = new List<Control>();
            Text = receipt.ReceiptName;

            int top = 12;
            foreach (ItemInfo item in receipt.ItemList)
            {
                Controls.Add(new Label() { Text = item.name, Left = 12, Top = top + 3, Width = 100 });
                Control input;
                // Type 2 items become check boxes, and any other type gets a text box. Defaults
                // appear only when the receipt's ShowDefaultValue switch is on, and a box starts
                // checked only when the default text is "1".
                if (item.type == 2)
                {
                    input = new CheckBox() { Checked = receipt.ShowDefaultValue && item.text == "1" };
                }
                else
                {
                    input = new TextBox() { Text = receipt.ShowDefaultValue ? item.text : "" };
                }
                input.SetBounds(120, top, 240, 24);
                Controls.Add(input);
                _InputList.Add(input);
                // Rows step 32 pixels down from 12. With three items the tops are 12, 44 and 76,
                // top ends at 108, the buttons sit at 116 and the client height is 156.
                top += 32;
            }

            Button print_button = new Button() { Text = "打印", Left = 120, Top = top + 8 };
            print_button.Click += PrintButton_Click;
            Controls.Add(print_button);
            Button config_button = new Button() { Text = "打印格式", Left = 210, Top = top + 8, Visible = receipt.ShowConfigButton };
            config_button.Click += delegate
            {
                using (ConfigForm config_form = new ConfigForm(_Receipt))
                {
                    config_form.ShowDialog(this);
                }
            };
            Controls.Add(config_button);
            ClientSize = new Size(380, top + 48);
        }

        /// <summary>
        /// 打印【取输入框的值，打印到默认打印机】
        /// </summary>
        private void PrintButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _InputList.Count; i++)
            {
                CheckBox check_box = _InputList[i] as CheckBox;
                // Check boxes map to "1" or "0", the same encoding that is used for their default
                // text.
                string value = check_box == null ? _InputList[i].Text : (check_box.Checked ? "1" : "0");
                _Receipt.SetValue(_Receipt.ItemList[i].name, value);
            }
            using (PrintDocument pd = new PrintDocument())
            {
                pd.PrintPage += delegate (object s, PrintPageEventArgs pe)
                {
                    // Millimetre units make the item coordinates millimetres on the page. A new
                    // PrintDocument sends its output to the default printer.
                    pe.Graphics.PageUnit = GraphicsUnit.Millimeter;
                    _Receipt.Print(pe.Graphics);
                };
                pd.Print();
            }
        }
    }
}
