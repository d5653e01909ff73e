/*
 * Lets a user edit an already loaded receipt's item layout and print offsets, then writes them
 * back to the config file. The constructor fills one grid row per item in ItemList order, so row i
 * and ItemList[i] stay paired. The save handler relies on that pairing: it pushes each row through
 * SetConfig keyed by the item's id, then sets the two offsets, and only then calls SaveConfig.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace 预填单程序
{
    /// <summary>
    /// 打印格式窗口：调整各要素的位置、大小和打印偏移量并保存
    /// </summary>
    public class ConfigForm : Form
    {
        /// <summary>
        /// 单据信息
        /// </summary>
        private ReceiptInfo _Receipt;
        /// <summary>
        /// 要素表格，每行一个要素，与单据元素列表一一对应
        /// </summary>
        private DataGridView _Grid;
        /// <summary>
        /// 横向偏移值输入框
        /// </summary>
        private TextBox _XOffsetBox;
        /// <summary>
        /// 纵向偏移值输入框
        /// </summary>
        private TextBox _YOffsetBox;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="receipt">单据信息</param>
        public ConfigForm(ReceiptInfo receipt)
        {
            _Receipt = receipt;
            Text = "打印格式：" + receipt.ReceiptName;
            ClientSize = new Size(640, 360);

            // Adding rows is turned off, so Rows.Count equals the item count. There is no trailing
            // blank row that would make the save loop index past the end of ItemList.
            _Grid = new DataGridView() { Left = 12, Top = 12, Width = 616, Height = 280, AllowUserToAddRows = false, AllowUserToDeleteRows = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };
            foreach (string header in new string[] { "名称", "类型", "横坐标", "纵坐标", "宽度", "高度", "字号" })
            {
                _Grid.Columns.Add(header, header);
            }
            // Only the name is locked because saving never reads it; items are matched by the id
            // taken from ItemList, not by the name shown in this column.
            _Grid.Columns[0].ReadOnly = true;
            foreach (ItemInfo item in receipt.ItemList)
            {
                _Grid.Rows.Add(item.name, item.type, item.xpos, item.ypos, item.width, item.height, item.fontsize);
            }
            Controls.Add(_Grid);

            Controls.Add(new Label() { Text = "横向偏移", Left = 12, Top = 307, Width = 70 });
            _XOffsetBox = new TextBox() { Text = receipt.XOffset.ToString(), Left = 85, Top = 304, Width = 80 };
            Controls.Add(_XOffsetBox);
            Controls.Add(new Label() { Text = "纵向偏移", Left = 180, Top = 307, Width = 70 });
            _YOffsetBox = new TextBox() { Text = receipt.YOffset.ToString(), Left = 253, Top = 304, Width = 80 };
            Controls.Add(_YOffsetBox);

            Button save_button = new Button() { Text = "保存", Left = 553, Top = 302 };
            save_button.Click += SaveButton_Click;
            Controls.Add(save_button);
        }

        /// <summary>
        /// 保存【修改配置信息和偏移量，写回配置文件】
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < _Grid.Rows.Count; i++)
            {
                DataGridViewCellCollection cells = _Grid.Rows[i].Cells;
                // Edited cells hold text, so each value is converted here. A non-numeric entry
                // throws before SaveConfig is reached, so this click writes nothing to the file.
                _Receipt.SetConfig(_Receipt.ItemList[i].id, Convert.ToInt32(cells[1].Value),
                    Convert.ToSingle(cells[2].Value), Convert.ToSingle(cells[3].Value), Convert.ToSingle(cells[4].Value),
                    Convert.ToSingle(cells[5].Value), Convert.ToSingle(cells[6].Value));
            }
            // The offsets are assigned before SaveConfig so that they are written in the same save
            // as the item layout.
            _Receipt.XOffset = Convert.ToSingle(_XOffsetBox.Text);
            _Receipt.YOffset = Convert.ToSingle(_YOffsetBox.Text);
            _Receipt.SaveConfig();
            // Closing ends ShowDialog in the main window, whose using block then disposes this
            // form.
            Close();
        }
    }
}
