/*
 * Loads one receipt's print layout from the XML file named after the executable, keeps its items
 * in memory, draws them onto a Graphics surface and can write the layout back. The constructor
 * runs LoadConfig, which reads the child elements of Config/<receipt name> into _ItemList and the
 * print offsets. SetValue fills item values by name and SetConfig edits item geometry by id. Print
 * draws only items whose value has been set, so SetValue must run before Print for anything to
 * appear. SaveConfig rebuilds the same XML section from _ItemList and the offsets.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Drawing.Printing;
using System.IO;
using System.Drawing;
using System.Windows.Forms;

namespace 预填单程序
{
    /// <summary>
    /// 单据信息
    /// </summary>
    public class ReceiptInfo
    {

        /// <summary>
        /// 单据元素列表
        /// </summary>
        private List<ItemInfo> _ItemList;
        /// <summary>
        /// 单据名称
        /// </summary>
        private string _ReceiptName;
        /// <summary>
        /// 是否显示设置按钮
        /// </summary>
        private bool _ShowConfigButton;
        /// <summary>
        /// 是否显示默认要素值
        /// </summary>
        private bool _ShowDefaultValue;
        /// <summary>
        /// 横向偏移值
        /// </summary>
        public float XOffset;
        /// <summary>
        /// 纵向偏移值
        /// </summary>
        public float YOffset;

        /// <summary>
        /// 构造函数【加载配置文件】
        /// </summary>
        /// <param name="receipt_name">单据名称</param>
        public ReceiptInfo(string receipt_name)
        {
            // These defaults hold only until LoadConfig runs at the end of the constructor; any
            // exception thrown while loading leaves the constructor.
            _ShowConfigButton = false;
            _ShowDefaultValue = false;

            XOffset = 0;
            YOffset = 0;

            _ReceiptName = receipt_name;
            _ItemList = new List<ItemInfo>();
            LoadConfig();
        }

        /// <summary>
        /// 加载配置文件
        /// </summary>
        private void LoadConfig()
        {
            // The path keeps the executable's folder and base name and swaps the extension, so
            // app.exe becomes app.xml.
            string config_file = Path.ChangeExtension(Application.ExecutablePath, "xml");
            if (!File.Exists(config_file))
            {
                throw new Exception("配置文件：" + config_file + " 不存在！");
            }

            // HardMarginX and HardMarginY are in hundredths of an inch, and multiplying by 0.254
            // gives millimetres: a margin of 25 becomes 6.35. An 打印偏移量 element in the file
            // replaces these values.
            using (PrintDocument pd = new PrintDocument())
            {
                //增加打印偏移量
                XOffset = Convert.ToSingle(pd.DefaultPageSettings.HardMarginX * 0.254);
                YOffset = Convert.ToSingle(pd.DefaultPageSettings.HardMarginY * 0.254);
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(config_file);

            // Ids start at 1 and follow document order, skipping the offset element, so the
            // printable items are numbered 1..n; SetConfig finds items by these ids.
            int i = 1;
            XmlNodeList nodes = doc.SelectSingleNode("Config/" + _ReceiptName).ChildNodes;
            XmlElement xe;
            ItemInfo item;
            foreach (XmlNode node in nodes)
            {
                // Every child of the section must be an element, because the cast throws on any
                // other node kind.
                xe = (XmlElement)node;
                // If more than one offset element is present, the last one read wins.
                if (xe.GetAttribute("Name") == "打印偏移量")
                {
                    XOffset = Convert.ToSingle(xe.GetAttribute("XOffset"));
                    YOffset = Convert.ToSingle(xe.GetAttribute("YOffset"));
                }
                else
                {
                    // GetAttribute returns an empty string for a missing attribute, and Convert
                    // fails on it, so Type, XPos, YPos, Width and the height attribute are
                    // required. The height is read from the attribute spelled Heigth, the same
                    // name SaveConfig writes, so the two must stay in step.
                    item = new ItemInfo()
                    {
                        id = i++,
                        name = xe.GetAttribute("Name"),
                        type = Convert.ToInt32(xe.GetAttribute("Type")),
                        xpos = Convert.ToSingle(xe.GetAttribute("XPos")),
                        ypos = Convert.ToSingle(xe.GetAttribute("YPos")),
                        width = Convert.ToSingle(xe.GetAttribute("Width")),
                        height = Convert.ToSingle(xe.GetAttribute("Heigth")),
                        text = xe.GetAttribute("Text")
                    };
                    // FontSize is optional; when it is absent or empty, the size defaults to 9.
                    if (!string.IsNullOrEmpty(xe.GetAttribute("FontSize")))
                    {
                        item.fontsize = Convert.ToSingle(xe.GetAttribute("FontSize"));
                    }
                    else
                    {
                        item.fontsize = 9;
                    }
                    _ItemList.Add(item);
                }
            }

            // Both switches are read as integers and are on for any value above zero: 1 turns a
            // switch on, 0 turns it off.
            this._ShowConfigButton = Convert.ToInt32(doc.SelectSingleNode("Config/系统配置/打印格式按钮").InnerText) > 0;
            this._ShowDefaultValue = Convert.ToInt32(doc.SelectSingleNode("Config/系统配置/凭证默认值").InnerText) > 0;
        }

        /// <summary>
        /// Each item is drawn at its position minus the offsets: xpos 30 with XOffset 6.35 is drawn
        /// at x 23.65 in the Graphics units.
        /// </summary>
        public void Print(Graphics g)
        {
            float x = XOffset;
            float y = YOffset;
            SolidBrush drawBrush = new SolidBrush(Color.Black);
            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Center;
            sf.Alignment = StringAlignment.Near;
            foreach (ItemInfo item in _ItemList)
            {
                // A bold font is created for each item at that item's size and disposed at the end
                // of the same pass.
                Font drawFont = new System.Drawing.Font("宋体", item.fontsize, FontStyle.Bold);
                // Items with no value are skipped, so only names passed to SetValue get printed.
                if (item.value != null)
                {
                    // When the item has a size, the text is wrapped inside the rectangle,
                    // left-aligned and centred vertically, whatever its type. Otherwise it is
                    // drawn at a point only when both coordinates are positive.
                    if (item.width > 0 && item.height > 0)
                    {
                        RectangleF r = new RectangleF(item.xpos - x, item.ypos - y, item.width, item.height);
                        g.DrawString(item.value, drawFont, drawBrush, r, sf);
                    }
                    else if (item.xpos > 0 && item.ypos > 0)
                    {
                        // Type 1 draws the value text. Type 2 draws a check mark only when the
                        // value is exactly "1". Any other type draws nothing.
                        if (item.type == 1)
                        {
                            g.DrawString(item.value, drawFont, drawBrush, item.xpos - x, item.ypos - y);
                        }
                        else if (item.type == 2 && item.value == "1")
                        {
                            g.DrawString("√", drawFont, drawBrush, item.xpos - x, item.ypos - y);
                        }

                    }
                }
                drawFont.Dispose();
            }
            drawBrush.Dispose();
            sf.Dispose();
        }

        /// <summary>
        /// 保存配置文件
        /// </summary>
        public void SaveConfig()
        {
            string config_file = Path.ChangeExtension(Application.ExecutablePath, "xml");
            if (!File.Exists(config_file))
            {
                throw new Exception("配置文件：" + config_file + " 不存在！");
            }
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(config_file);
            XmlNode node = doc.SelectSingleNode("Config/" + _ReceiptName);
            // RemoveAll clears both the child elements and the attributes of the section node
            // before it is rebuilt, offset element first.
            node.RemoveAll();

            XmlElement xe = doc.CreateElement("Item");
            xe.SetAttribute("Name", "打印偏移量");
            // The numbers are written with ToString and read back with Convert.ToSingle, both in
            // the current culture, so a saved file loads the same way under the same culture.
            xe.SetAttribute("XOffset", XOffset.ToString());
            xe.SetAttribute("YOffset", YOffset.ToString());
            node.AppendChild(xe);

            // Each item's text is saved but its value is not, so a value set through SetValue
            // reaches the file only through text.
            foreach (ItemInfo item in _ItemList)
            {
                xe = doc.CreateElement("Item");
                xe.SetAttribute("Name", item.name);
                xe.SetAttribute("Type", item.type.ToString());
                xe.SetAttribute("XPos", item.xpos.ToString());
                xe.SetAttribute("YPos", item.ypos.ToString());
                xe.SetAttribute("Width", item.width.ToString());
                xe.SetAttribute("Heigth", item.height.ToString());
                xe.SetAttribute("FontSize", item.fontsize.ToString());
                xe.SetAttribute("Text", item.text.ToString());
                node.AppendChild(xe);
            }
            // The file is overwritten in place.
            doc.Save(config_file);
        }

        /// <summary>
        /// 修改配置信息
        /// </summary>
        /// <param name="id">要素ID</param>
        /// <param name="type">要素类型：1、字符；2、勾选</param>
        /// <param name="xpos">要素横坐标</param>
        /// <param name="ypos">要素纵坐标</param>
        /// <param name="width">要素文字区宽度</param>
        /// <param name="height">要素文字区高度</param>
        /// <param name="fontsize">要素字号</param>
        public void SetConfig(int id, int type, float xpos, float ypos, float width, float height, float fontsize)
        {
            // Only the first item with a matching id is changed; an unknown id changes nothing and
            // raises no error. The name and text stay as they are.
            foreach (ItemInfo item in _ItemList)
            {
                if (item.id == id)
                {
                    item.type = type;
                    item.xpos = xpos;
                    item.ypos = ypos;
                    item.width = width;
                    item.height = height;
                    item.fontsize = fontsize;
                    break;
                }
            }
        }

        /// <summary>
        /// 设置要素值
        /// </summary>
        /// <param name="name">要素名称</param>
        /// <param name="value">要素值</param>
        public void SetValue(string name, string value)
        {
            bool found = false;
            // string.Compare here is case-sensitive and culture-aware. Only the first item with
            // that name is updated.
            foreach (ItemInfo item in ItemList)
            {
                if (string.Compare(item.name, name) == 0)
                {
                    // Setting text as well as value makes the new value the one SaveConfig writes
                    // as Text.
                    item.value = value;
                    item.text = value;
                    found = true;
                    break;
                }
            }
            // An unknown name throws instead of being ignored, unlike SetConfig.
            if (!found)
            {
                throw new Exception("要素名称：" + name + " 没有找到！");
            }
        }

        /// <summary>
        /// 单据元素列表
        /// </summary>
        public List<ItemInfo> ItemList
        {
            // This returns the live list, so changes made by callers affect Print and SaveConfig
            // directly.
            get { return _ItemList; }
        }

        /// <summary>
        /// 单据名称
        /// </summary>
        public string ReceiptName
        {
            get { return _ReceiptName; }
        }

        /// <summary>
        /// 是否显示设置按钮
        /// </summary>
        public bool ShowConfigButton
        {
            get { return _ShowConfigButton; }
        }

        /// <summary>
        /// 是否显示默认要素值
        /// </summary>
        public bool ShowDefaultValue
        {
            get { return _ShowDefaultValue; }
        }

    }

    /// <summary>
    /// 要素信息
    /// </summary>
    public class ItemInfo
    {
        /// <summary>
        /// Id
        /// </summary>
        public int id;
        /// <summary>
        /// 要素名称
        /// </summary>
        public string name;
        /// <summary>
        /// 要素类型：1、字符；2、勾选
        /// </summary>
        public int type;
        /// <summary>
        /// 要素横坐标
        /// </summary>
        public float xpos;
        /// <summary>
        /// 要素纵坐标
        /// </summary>
        public float ypos;
        /// <summary>
        /// 要素文字区宽度
        /// </summary>
        public float width;
        /// <summary>
        /// 要素文字区高度
        /// </summary>
        public float height;
        /// <summary>
        /// 要素文字字号
        /// </summary>
        public float fontsize;
        /// <summary>
        /// 要素值
        /// </summary>
        public string value;
        /// <summary>
        /// 显示在文本框中的值
        /// </summary>
        public string text;
    }
}
