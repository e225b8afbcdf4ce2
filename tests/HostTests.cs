/*
 * Checks both windows' host chores through their handlers: packing and unpacking Data.bin, the
 * files extracted to c:\fwtemp, the messages for a missing or broken archive, the ARP step giving
 * up, switching a connection by name, and the hex to fw round trip. Each test opens its own Ui,
 * which lays out the run folder for the window, and every message box text is gathered in
 * ui.Messages for the asserts.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Firmware_Update_Tool.Tests
{
    /// <summary>The Windows host's part: Data.bin, the ARP pinning, the network card restart and irazl.exe.</summary>
    public class HostTests
    {
        [Theory]
        [InlineData("Form1", "FlashMagicARMCortexEthernet.dll")]
        [InlineData("Form2", "msvcr100.dll")]
        public void Pack_makes_a_DataBin_that_unpacks_again_and_needs_every_payload_file(string window, string payload)
        {
            using (var ui = new Ui(window))
            {
                // Deleted first so the checks below see only a Data.bin that this Pack made.
                File.Delete("Data.bin");
                // Marking irazl.exe with the window name lets the unpacked copy prove it came from
                // this pack.
                File.WriteAllText("irazl.exe", "packed by " + window);
                ui.Click("Pack_BTN_Click");
                ui.Click("UnPack_BTN_Click");
                Assert.Equal("packed by " + window, File.ReadAllText(@"c:\fwtemp/irazl.exe"));
                Assert.Empty(ui.Messages);

                // With one payload file gone from the startup folder, Pack is expected to show
                // only the missing-file message and write no Data.bin.
                File.Delete(System.Windows.Forms.Application.StartupPath + "\\" + payload);
                File.Delete("Data.bin");
                ui.Click("Pack_BTN_Click");
                Assert.Equal(new[] { "File doesn't exist!!" }, ui.Messages);
                Assert.False(File.Exists("Data.bin"));
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void UnPack_extracts_every_entry_and_reports_a_missing_or_broken_DataBin(string window)
        {
            using (var ui = new Ui(window))
            {
                ui.Click("UnPack_BTN_Click");
                // Ordinal order keeps the expected list fixed: upper case sorts first, so FM.EXE
                // comes before FlashMagicARMCortexEthernet.dll, and ip.bat comes before irazl.exe.
                string[] names = Directory.GetFiles(@"c:\fwtemp").Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
                Assert.Equal(window == "Form1" ? new[] { "FM.EXE", "FlashMagicARMCortexEthernet.dll", "irazl.exe" }
                    : new[] { "ip.bat-shortcut.lnk", "irazl.exe", "msvcp100.dll", "msvcr100.dll" }, names);
                Assert.Empty(ui.Messages);

                // A non-zip Data.bin and then no Data.bin at all each add one zip error message.
                File.WriteAllText("Data.bin", "not a zip");
                ui.Click("UnPack_BTN_Click");
                File.Delete("Data.bin");
                ui.Click("UnPack_BTN_Click");
                Assert.Equal(new[] { "Ionic.Zip Error!!", "Ionic.Zip Error!!" }, ui.Messages);

                // Without Data.bin irazl.exe is never extracted, and nothing may run it.
                File.Delete(@"C:\fwtemp\irazl.exe");
                Hex.Write("image.hex", 0x1A004000, Hex.Image(100, 1));
                ui.Browse("Compress_BTN_Click", "image.hex");
                // irazl.py turns image.hex into the image.fw browsed below.
                Ui.Run("python3", Path.Combine(Ui.Stubs, "irazl.py") + " 1 image.hex");
                ui.Browse("Browser_BTN_Click", "image.fw");
                // With irazl.exe gone, the update is expected to show four zip error messages and
                // still leave Update_BTN enabled.
                ui.Update(20000);
                Assert.Equal(Enumerable.Repeat("Ionic.Zip Error!!", 4), ui.Messages);
                Assert.True(ui["Update_BTN"].Enabled);
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Refused_ARP_entries_move_the_address_on_and_give_up_after_20_tries(string window)
        {
            using (var ui = new Ui(window))
            {
                // Emptied before the update; afterwards arp.txt is expected to hold no entry.
                File.WriteAllText("interfaces.txt", "");
                Hex.Write("image.hex", 0x1A004000, Hex.Image(100, 1));
                Ui.Run("python3", Path.Combine(Ui.Stubs, "irazl.py") + " 1 image.hex");
                ui.Browse("Browser_BTN_Click", "image.fw");
                ui["IP1_TB"].Text = "127";
                ui["IP2_TB"].Text = "0";
                ui["IP3_TB"].Text = "0";
                ui.Set("g_EthCardip4", (byte)200);
                ui.Click("Update_BTN_Click");
                // The handler is clicked directly rather than through ui.Update, so the IP fields
                // keep the values set here.
                Assert.True(ui.WaitIdle(20000));
                Assert.Equal(new[] { "Add to ARP table Error !!" }, ui.Messages);
                // Tried .1 to .21, and the field moves one on from the last.
                Assert.Equal("22", ui["IP4_TB"].Text);
                Assert.Equal("", File.ReadAllText("arp.txt"));
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Restarting_the_card_through_netsh_fails_for_an_unknown_connection(string window)
        {
            using (var ui = new Ui(window))
            {
                // The connection name is the first word of the first line of interfaces.txt, as
                // WindowTests.Card reads it too.
                string card = File.ReadAllLines("interfaces.txt")[0].Split(' ')[0];
                Assert.True((bool)ui.Call("ChangeNetworkConnectionStatus", false, card));
                // Enabling after disabling puts the card back up for later tests; an unknown name
                // must return false.
                Assert.True((bool)ui.Call("ChangeNetworkConnectionStatus", true, card));
                Assert.False((bool)ui.Call("ChangeNetworkConnectionStatus", false, "no such card"));
            }
        }

        [Theory]
        [InlineData("Form1")]
        [InlineData("Form2")]
        public void Hex2fw_and_fw2hex_give_the_same_hex_back(string window)
        {
            using (var ui = new Ui(window))
            {
                // 300 bytes give 19 data records, 18 of 16 bytes and one of 12.
                Hex.Write("image.hex", 0x1A004000, Hex.Image(300, 5));
                string hex = File.ReadAllText("image.hex");
                ui.Browse("Compress_BTN_Click", "image.hex");
                // Deleting image.hex makes UnCompress write it anew, and the text must match byte
                // for byte, CRLF included.
                File.Delete("image.hex");
                ui.Browse("UnCompress_BTN_Click", "image.fw");
                Assert.Equal(hex, File.ReadAllText("image.hex"));
                Assert.Equal(new[] { "Compress OK", "UnCompress OK" }, ui.Messages);
            }
        }
    }
}
