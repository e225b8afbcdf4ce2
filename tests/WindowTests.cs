/*
 * Opens each window through Ui and checks its start state: the title, the interface list and the
 * address taken from the first card in interfaces.txt. It also checks the key filter and range
 * reset of the IP fields, how Browse sets the file and shows hidden controls, and that closing
 * removes C:\fwtemp. One test edits the card's PnpInstanceID in the registry and restores it in a
 * finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace Firmware_Update_Tool.Tests
{
    /// <summary>Both windows: start, the interface list, the IP fields, Browse and closing.</summary>
    public class WindowTests
    {
        static string[] Card
        {
            // Word 0 is the connection name and word 1 its IPv4 address, as the expected list
            // entry shows.
            get { return File.ReadAllLines("interfaces.txt")[0].Split(' '); }
        }

        [Theory]
        [InlineData("Form1", "FW_Update_Tool v2.20")]
        [InlineData("Form2", "FW_Update_Tool v3.22")]
        public void Start_lists_the_interfaces_and_fills_the_address(string window, string title)
        {
            using (var ui = new Ui(window))
            {
                var list = (ComboBox)ui["EthInterface_CB"];
                string[] ip = Card[1].Split('.');
                Assert.Equal(title, ui.Form.Text);
                // Each entry reads as the address in brackets, then the connection name twice.
                Assert.Equal("[" + Card[1] + "] [" + Card[0] + "] [" + Card[0] + "]", list.Items[0]);
                Assert.Equal(ip.Take(3), new[] { ui["IP1_TB"].Text, ui["IP2_TB"].Text, ui["IP3_TB"].Text });
                // The fourth octet starts at 1, whatever the card's own address.
                Assert.Equal("1", ui["IP4_TB"].Text);
                if (window == "Form1")
                {
                    // Form1's worker is already running once the window is open.
                    Assert.True(ui.Get<System.ComponentModel.BackgroundWorker>("backgroundWorker1").IsBusy);
                }
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Start_without_a_usable_card_opens_with_an_empty_list(string window)
        {
            // Laid out first so interfaces.txt exists for Card before the registry key is built.
            Ui.Lay(window);
            // The key as the windows name it; the card is then no PCI or USB card.
            string key = @"SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + Card[0] + @"\Connection";
            // Opens the key under HKLM for writing, so the test needs rights to change it.
            Action<string> pnp = id => { using (var k = Registry.LocalMachine.OpenSubKey(key, true)) k.SetValue("PnpInstanceID", id); };
            pnp(@"ROOT\NET\0000");
            try
            {
                using (var ui = new Ui(window))
                {
                    Assert.Empty(((ComboBox)ui["EthInterface_CB"]).Items);
                }
            }
            finally
            {
                // Restored in finally so later tests see the card again even when the assert
                // fails.
                pnp(@"PCI\VEN_0000");
            }
        }

        [Fact]
        public void Choosing_another_interface_fills_the_first_three_octets()
        {
            using (var ui = new Ui("Form2"))
            {
                // The array is shared with the window, so changing cards[1] changes the window's
                // second card; the window must have at least two.
                var cards = ui.Get<IPAddressInfo[]>("EthCard");
                cards[1].ipaddr = new byte[] { 10, 20, 30, 40 };
                var list = (ComboBox)ui["EthInterface_CB"];
                list.Items.Add("[10.20.30.40] [second] [second]");
                // Selecting the new entry makes the window copy that card's first three octets
                // into the fields.
                list.SelectedIndex = 1;
                Assert.Equal(new[] { "10", "20", "30" }, new[] { ui["IP1_TB"].Text, ui["IP2_TB"].Text, ui["IP3_TB"].Text });
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Ip_fields_take_digits_only_and_reset_values_above_255(string window)
        {
            using (var ui = new Ui(window))
            {
                foreach (string field in new[] { "IP1_TB", "IP2_TB", "IP3_TB", "IP4_TB" })
                {
                    foreach (char c in "a.-")
                    {
                        var press = new KeyPressEventArgs(c);
                        ui.Call(field + "_KeyPress", null, press);
                        // Letters, dots and minus signs are swallowed.
                        Assert.True(press.Handled);
                    }
                    foreach (char c in "07\b")
                    {
                        var press = new KeyPressEventArgs(c);
                        ui.Call(field + "_KeyPress", null, press);
                        // Digits and backspace pass through.
                        Assert.False(press.Handled);
                    }
                    ui[field].Text = "256";
                    // 256 is reset to 0 with a range message, while 255 is kept, so four fields
                    // give four messages.
                    Assert.Equal("0", ui[field].Text);
                    ui[field].Text = "255";
                    Assert.Equal("255", ui[field].Text);
                }
                Assert.Equal(Enumerable.Repeat("Range: 0~255", 4), ui.Messages);
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Browse_sets_an_existing_fw_and_refuses_a_missing_one(string window)
        {
            using (var ui = new Ui(window))
            {
                File.WriteAllText("image.fw", "");
                ui.Browse("Browser_BTN_Click", "image.fw");
                Assert.Equal(Path.GetFullPath("image.fw"), ui["FilePath_TB"].Text);
                ui.Browse("Browser_BTN_Click", "gone.fw");
                Assert.Equal(new[] { "File doesn't exist!!" }, ui.Messages);
                // A missing file changes neither the shown path nor UpdateFileName.
                Assert.Equal(Path.GetFullPath("image.fw"), ui["FilePath_TB"].Text);
                Assert.Equal(Path.GetFullPath("image.fw"), ui.Get<string>("UpdateFileName"));
            }
        }

        [Fact]
        public void Browse_with_ed_in_the_name_reveals_engineering_controls_only()
        {
            using (var ui = new Ui("Form2"))
            {
                File.WriteAllText("seed.fw", "");
                Assert.False(ui["Pack_BTN"].Visible);
                ui.Browse("Browser_BTN_Click", "seed.fw");
                foreach (string name in new[] { "Compress_BTN", "UnCompress_BTN", "UnPack_BTN", "Pack_BTN", "VERIFY_CKB", "HEX_CKB" })
                {
                    Assert.True(ui[name].Visible, name);
                }
                // Any name with ed makes UpdateFileName the firmware.fw in the startup folder, not
                // the file chosen.
                Assert.Equal(Application.StartupPath + "\\firmware.fw", ui.Get<string>("UpdateFileName"));
            }
        }

        [Fact]
        public void Browse_in_v220_with_ry_reveals_the_tuning_fields_and_ed_the_buttons()
        {
            using (var ui = new Ui("Form1"))
            {
                File.WriteAllText("factory.fw", "");
                ui.Browse("Browser_BTN_Click", "factory.fw");
                // A name with ry shows only the tuning fields; the pack buttons stay hidden until
                // a name with ed is browsed.
                Assert.True(ui["HEXTIMEOUT_TB"].Visible && ui["BGWORKER_TB"].Visible && ui["VERIFY_CKB"].Visible);
                Assert.False(ui["Pack_BTN"].Visible);
                File.WriteAllText("seed.fw", "");
                ui.Browse("Browser_BTN_Click", "seed.fw");
                Assert.True(ui["Pack_BTN"].Visible && ui["Compress_BTN"].Visible);
                Assert.Equal(Application.StartupPath + "\\firmware.fw", ui.Get<string>("UpdateFileName"));
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Closing_the_window_removes_the_temp_folder(string window)
        {
            // No using block here, because Dispose, which closes the window, is the step under
            // test.
            var ui = new Ui(window);
            Directory.CreateDirectory(@"C:\fwtemp");
            File.WriteAllText(@"C:\fwtemp/firmware.hex", "");
            ui.Dispose();
            Assert.False(Directory.Exists(@"C:\fwtemp"));
        }
    }
}
