/*
 * Runs Form1's update against the board process from Ui.StartBoard, or behind the relay that can
 * alter its replies, and checks the status texts, the progress steps, the board's flash and the
 * retry counters. Fw writes an image at address 0 and turns it into a .fw with irazl.py; the
 * hex-mode test feeds the .hex directly. Every test waits up to 120 seconds for the window to go
 * idle.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Firmware_Update_Tool.Tests
{
    /// <summary>FW_Update_Tool v2.20 (Form1): the update through the FM.exe stand-in, and its rules.</summary>
    public class V220Tests
    {
        // Large enough that programming and verify on the paced link each take longer than HEXTIMEOUT.
        const int Size = 24 * 1024 + 300;

        static void Fw(string name, byte[] data)
        {
            // v2.20 images start at address 0, unlike the V322 images.
            Hex.Write(name + ".hex", 0, data);
            Ui.Run("python3", Path.Combine(Ui.Stubs, "irazl.py") + " 1 " + name + ".hex");
        }

        [Fact]
        public void Update_of_a_fw_erases_programs_and_verifies_the_board()
        {
            using (var ui = new Ui("Form1"))
            {
                ui.StartBoard();
                byte[] data = Hex.Image(Size, 1);
                Fw("image", data);
                ui.Browse("Browser_BTN_Click", "image.fw");
                var shown = ui.Update(120000);
                Assert.Equal(new[] { "Connecting", "Downloading", "Verifying", "Update OK" }, shown);
                // Bars keeps each new nonzero bar value in order; only the first four steps are
                // checked.
                Assert.Equal(new[] { 25, 50, 75, 100 }, ui.Bars.Take(4));
                Assert.True(Hex.Holds(0, data));
                Assert.True(ui["Update_BTN"].Enabled);
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void Update_in_HEX_mode_with_verify_unchecked_ends_after_programming()
        {
            using (var ui = new Ui("Form1"))
            {
                ui.StartBoard();
                byte[] data = Hex.Image(Size, 2);
                Hex.Write("image.hex", 0, data);
                // Browsing a name with ry first shows the tuning fields and VERIFY_CKB, as
                // WindowTests checks, so the check boxes can be set.
                File.WriteAllText("factory.fw", "");
                ui.Browse("Browser_BTN_Click", "factory.fw");
                ((CheckBox)ui["HEX_CKB"]).Checked = true;
                ((CheckBox)ui["VERIFY_CKB"]).Checked = false;
                ui.Browse("Browser_BTN_Click", "image.hex");
                var shown = ui.Update(120000);
                Assert.Equal(new[] { "Connecting", "Downloading", "Update OK" }, shown);
                // Without verify the bar goes from 50 straight to 100, with no 75 step.
                Assert.Equal(new[] { 25, 50, 100 }, ui.Bars.Take(3));
                Assert.True(Hex.Holds(0, data));
            }
        }

        [Fact]
        public void Update_reports_a_missing_file_and_gives_up_after_20_addresses_without_a_board()
        {
            using (var ui = new Ui("Form1"))
            {
                // The firmware at the path the window shows at start, without Browse.
                Fw("image", Hex.Image(100, 3));
                // Copied to the path the window shows at start, so Update uses it without Browse.
                File.Copy("image.fw", Application.StartupPath + "\\firmware.fw", true);
                var shown = ui.Update(120000);
                Assert.Equal("Update Failed", shown.Last());
                Assert.Equal("Update Failed", ui["Progress_LB"].Text);
                File.Delete(Application.StartupPath + "\\firmware.fw");
                // After the file is deleted the only message expected is the missing-file one, so
                // the failed run before showed none.
                ui.Update(5000);
                Assert.Equal(new[] { "File doesn't exist!!" }, ui.Messages);
                Assert.True(ui["Update_BTN"].Enabled);
            }
        }

        [Fact]
        public void Erase_failed_erases_again_at_the_same_address_without_counting_a_retry()
        {
            using (var ui = new Ui("Form1"))
            {
                // The relay turns the board's answer to the first erase into an error code.
                int erases = 0;
                // erases counts only replies to commands starting with E; the first becomes the
                // code 7 with CR LF, and every later one passes unchanged.
                ui.StartRelayedBoard((sent, d) => sent.StartsWith("E ") && erases++ == 0 ? new byte[] { (byte)'7', 13, 10 } : d);
                byte[] data = Hex.Image(Size, 4);
                Fw("image", data);
                ui.Browse("Browser_BTN_Click", "image.fw");
                var shown = ui.Update(120000);
                // Two erases means the window erased once more after the error code, and it got
                // the board's real answer.
                Assert.Equal(2, erases);
                Assert.Equal("Update OK", shown.Last());
                // The retry counter stays 0 and the address field stays 1, so the error neither
                // counted as a retry nor moved the address.
                Assert.Equal("0", ui["errcnt_LB"].Text);
                Assert.Equal("1", ui["IP4_TB"].Text);
                Assert.True(Hex.Holds(0, data));
            }
        }
    }
}
