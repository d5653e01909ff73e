/*
 * Checks ReceiptInfo against a small config file that is rewritten before each test and deleted
 * after it. The tests cover loading order and switches, the missing-file message, printing at each
 * item's position less the offset, the unknown-name message, and a save-and-reload round trip.
 * xUnit creates a new instance for each test, so every test starts from the same file contents.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace 预填单程序.Tests
{
    /// <summary>
    /// ReceiptInfo 的测试：配置文件写在 Application.ExecutablePath 旁（dotnet test 下是测试宿主），
    /// 同一个类中的测试依次运行，互不干扰
    /// </summary>
    public class ReceiptInfoTests : IDisposable
    {
        /// <summary>
        /// The offset entry sits between the items, and the tests expect it to be left out of
        /// ItemList. The last two items have a missing or an empty FontSize.
        /// </summary>
        private const string _Config =
            "<Config><系统配置><打印格式按钮>1</打印格式按钮><凭证默认值>0</凭证默认值></系统配置><存款凭条>" +
            "<Item Name=\"户名\" Type=\"1\" XPos=\"40\" YPos=\"30\" Width=\"200\" Heigth=\"30\" FontSize=\"12\" Text=\"张三\" />" +
            "<Item Name=\"打印偏移量\" XOffset=\"20\" YOffset=\"20\" />" +
            "<Item Name=\"现金\" Type=\"2\" XPos=\"280\" YPos=\"40\" Width=\"0\" Heigth=\"0\" Text=\"1\" />" +
            "<Item Name=\"备注\" Type=\"1\" XPos=\"260\" YPos=\"100\" Width=\"0\" Heigth=\"0\" FontSize=\"\" Text=\"\" />" +
            "</存款凭条></Config>";

        private readonly string _ConfigFile = Path.ChangeExtension(Application.ExecutablePath, "xml");

        public ReceiptInfoTests()
        {
            File.WriteAllText(_ConfigFile, _Config);
        }

        public void Dispose()
        {
            // File.Delete does not throw for a missing file, so this still succeeds after the
            // missing-file test has already removed it.
            File.Delete(_ConfigFile);
        }

        [Fact]
        public void LoadsItemsInFileOrderWithOffsetEntryAndSwitches()
        {
            ReceiptInfo receipt = new ReceiptInfo("存款凭条");

            Assert.Equal(new[] { "户名", "现金", "备注" }, receipt.ItemList.Select(item => item.name));
            // Ids are expected to count items from 1 with the offset entry skipped. Items without
            // a usable FontSize are expected to load with 9.
            Assert.Equal(new[] { 1, 2, 3 }, receipt.ItemList.Select(item => item.id));
            Assert.Equal(new[] { 12f, 9f, 9f }, receipt.ItemList.Select(item => item.fontsize));
            Assert.Equal(20f, receipt.XOffset);
            Assert.Equal(20f, receipt.YOffset);
            Assert.True(receipt.ShowConfigButton);
            Assert.False(receipt.ShowDefaultValue);
        }

        [Fact]
        public void MissingConfigFileThrowsItsMessage()
        {
            File.Delete(_ConfigFile);

            Exception ex = Assert.Throws<Exception>(() => new ReceiptInfo("存款凭条"));
            Assert.Equal("配置文件：" + _ConfigFile + " 不存在！", ex.Message);
        }

        /// <summary>
        /// 打印到位图上（Mono 的 libgdiplus 画文字时不理会 PageUnit，故用像素为单位）
        /// </summary>
        private static Bitmap PrintToBitmap(ReceiptInfo receipt)
        {
            Bitmap bitmap = new Bitmap(400, 200);
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.White);
                g.PageUnit = GraphicsUnit.Pixel;
                receipt.Print(g);
            }
            return bitmap;
        }

        /// <summary>
        /// Counts pixels darker than half brightness, either inside or outside area depending on
        /// the inside flag; Rectangle.Contains excludes the right and bottom edges.
        /// </summary>
        private static int DarkPixels(Bitmap bitmap, Rectangle area, bool inside)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x++)
            {
                for (int y = 0; y < bitmap.Height; y++)
                {
                    if (area.Contains(x, y) == inside && bitmap.GetPixel(x, y).GetBrightness() < 0.5)
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        [Fact]
        public void PrintsValuesSetByNameLessTheOffset()
        {
            ReceiptInfo receipt = new ReceiptInfo("存款凭条");
            receipt.SetValue("户名", "ABC");
            receipt.SetValue("现金", "0");
            // The name item sits at 40,30 with an offset of 20,20, so its text is expected from
            // 20,10 inside a 200 by 30 box. The cash item at 280,40 lands at 260,20, inside
            // tick_area.
            Rectangle name_box = new Rectangle(20, 10, 200, 30);
            Rectangle tick_area = new Rectangle(255, 15, 40, 40);

            Bitmap unticked = PrintToBitmap(receipt);
            Assert.True(DarkPixels(unticked, name_box, true) > 0);
            // With cash set to "0" and the remark empty, nothing dark may appear anywhere outside
            // the name box.
            Assert.Equal(0, DarkPixels(unticked, name_box, false));

            receipt.SetValue("现金", "1");
            Assert.True(DarkPixels(PrintToBitmap(receipt), tick_area, true) > 0);
        }

        [Fact]
        public void SetValueOfUnknownNameThrowsItsMessage()
        {
            ReceiptInfo receipt = new ReceiptInfo("存款凭条");

            Exception ex = Assert.Throws<Exception>(() => receipt.SetValue("金额", "1"));
            Assert.Equal("要素名称：金额 没有找到！", ex.Message);
        }

        [Fact]
        public void SavedLayoutLoadsBackAndLeavesOtherSections()
        {
            XmlDocument before = new XmlDocument();
            before.Load(_ConfigFile);
            ReceiptInfo receipt = new ReceiptInfo("存款凭条");
            receipt.SetConfig(2, 2, 100, 50, 0, 0, 14);
            // Id 99 matches no item. The test only requires that this call does not throw and that
            // the other items keep their stored values.
            receipt.SetConfig(99, 1, 1, 1, 1, 1, 1);
            receipt.XOffset = 1.5f;
            receipt.YOffset = 2.5f;
            receipt.SaveConfig();

            ReceiptInfo saved = new ReceiptInfo("存款凭条");
            ItemInfo cash = saved.ItemList[1];
            Assert.Equal(new object[] { "现金", 2, 100f, 50f, 0f, 0f, 14f }, new object[] { cash.name, cash.type, cash.xpos, cash.ypos, cash.width, cash.height, cash.fontsize });
            Assert.Equal(new[] { 40f, 260f }, new[] { saved.ItemList[0].xpos, saved.ItemList[2].xpos });
            Assert.Equal(new[] { 200f, 0f }, new[] { saved.ItemList[0].width, saved.ItemList[2].width });
            Assert.Equal(1.5f, saved.XOffset);
            Assert.Equal(2.5f, saved.YOffset);
            XmlDocument after = new XmlDocument();
            after.Load(_ConfigFile);
            // Saving must leave the system settings section with unchanged outer XML.
            Assert.Equal(before.SelectSingleNode("Config/系统配置").OuterXml, after.SelectSingleNode("Config/系统配置").OuterXml);
        }
    }
}
