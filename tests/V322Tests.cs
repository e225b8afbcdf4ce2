/*
 * Runs Form2's UDP update against the board process from Ui.StartBoard, in both flash banks, and
 * checks the status texts, the progress, the board's flash and the ARP entry in arp.txt. It also
 * calls Analysis_firmwareHex, EncodeData, uudecode and DecodeData by reflection and checks the
 * layout and checksums they produce. Fw writes an image at the given address and turns it into a
 * .fw with irazl.py.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

namespace Firmware_Update_Tool.Tests
{
    /// <summary>FW_Update_Tool v3.22 (Form2): the UDP update on the board stand-in, and its rules.</summary>
    public class V322Tests
    {
        static void Fw(string name, uint addr, byte[] data)
        {
            Hex.Write(name + ".hex", addr, data);
            Ui.Run("python3", Path.Combine(Ui.Stubs, "irazl.py") + " 1 " + name + ".hex");
        }

        [Theory]
        [InlineData(0x1A004000u, 5000)]
        [InlineData(0x1B000000u, 3100)]
        public void Update_of_a_fw_writes_the_image_into_the_board(uint addr, int size)
        {
            using (var ui = new Ui("Form2"))
            {
                ui.StartBoard();
                byte[] data = Hex.Image(size, size);
                Fw("image", addr, data);
                ui.Browse("Browser_BTN_Click", "image.fw");
                var shown = ui.Update(60000);
                Assert.Equal(new[] { "Starting...", "Erasing...", "Programming...", "Verifying...", "Update OK" }, shown);
                // Progress is the highest bar value seen, so the bar must have reached its
                // maximum.
                Assert.Equal(((ProgressBar)ui["Progress_PB"]).Maximum, ui.Progress);
                Assert.True(Hex.Holds(addr, data));
                // The ARP step must have written an entry for the board's address.
                Assert.Contains("127.0.0.1", File.ReadAllText("arp.txt"));
                Assert.Empty(ui.Messages);
            }
        }

        [Fact]
        public void Update_in_HEX_mode_without_verify_ends_after_programming()
        {
            using (var ui = new Ui("Form2"))
            {
                ui.StartBoard();
                byte[] data = Hex.Image(2100, 7);
                Hex.Write("image.hex", 0x1A004000, data);
                // Browsing a name with ed shows HEX_CKB and VERIFY_CKB, so the check boxes can be
                // set.
                File.WriteAllText("seed.fw", "");
                ui.Browse("Browser_BTN_Click", "seed.fw");
                ((CheckBox)ui["HEX_CKB"]).Checked = true;
                ((CheckBox)ui["VERIFY_CKB"]).Checked = false;
                ui.Browse("Browser_BTN_Click", "image.hex");
                var shown = ui.Update(60000);
                Assert.Equal(new[] { "Starting...", "Erasing...", "Programming...", "Update OK" }, shown);
                Assert.True(Hex.Holds(0x1A004000, data));
            }
        }

        [Fact]
        public void Update_reports_a_missing_file_a_broken_fw_and_a_silent_board()
        {
            using (var ui = new Ui("Form2"))
            {
                // The firmware at the path the window shows at start, without Browse.
                Fw("image", 0x1A004000, Hex.Image(1000, 3));
                File.Copy("image.fw", Application.StartupPath + "\\firmware.fw", true);
                // No board is started, so the first run is expected to show Recv_Command Error and
                // end in Update Failed.
                var shown = ui.Update(30000);
                Assert.Equal("Update Failed", shown.Last());
                File.Delete(Application.StartupPath + "\\firmware.fw");
                ui.Update(5000);
                File.WriteAllText("broken.fw", "not a zip");
                ui.Browse("Browser_BTN_Click", "broken.fw");
                ui.Update(5000);
                // One message per run, in run order: the silent board, the deleted file, then the
                // non-zip fw.
                Assert.Equal(new[] { "Recv_Command Error !!", "File doesn't exist!!", "Unzip File Error !!" }, ui.Messages);
                Assert.True(ui["Update_BTN"].Enabled);
            }
        }

        [Fact]
        public void Update_fails_when_the_verify_sum_of_the_board_is_no_number()
        {
            using (var ui = new Ui("Form2"))
            {
                // The relay garbles the sum that closes each read-back; the data lines pass.
                ui.StartRelayedBoard((sent, d) => sent.StartsWith("R ") && d.Length < 27 && Encoding.ASCII.GetString(d) != "0\r\n" ? Encoding.ASCII.GetBytes("sum?\r\n") : d);
                Fw("image", 0x1A004000, Hex.Image(1000, 6));
                ui.Browse("Browser_BTN_Click", "image.fw");
                // The update must end in Update Failed.
                Assert.Equal("Update Failed", ui.Update(60000).Last());
            }
        }

        [Fact]
        public void Analysis_lays_out_images_in_both_banks()
        {
            using (var ui = new Ui("Form2"))
            {
                // Analysis_firmwareHex reads C:\fwtemp\firmware.hex, so the folder must exist
                // first.
                Directory.CreateDirectory(@"C:\fwtemp");
                Func<uint, int, STRUC_HEX> analyse = (addr, size) =>
                {
                    Hex.Write(@"C:\fwtemp\firmware.hex", addr, Hex.Image(size, size));
                    ui.Call("Analysis_firmwareHex");
                    // The struct comes back as a copy, read after the call.
                    return ui.Get<STRUC_HEX>("hexfile");
                };
                STRUC_HEX h = analyse(0x1B000000, 65536);
                Assert.Equal(new object[] { 4096, 64, 4033, 0x1B00FC00u, (byte)8, 0u, 0x1B000000u, 1 },
                    new object[] { h.totaldataline, h.writecount, h.firstdataline, h.flash_addr, h.blocks, h.baseblock, h.base_flash_addr, ui.Get<int>("BANK_SEL") });
                h = analyse(0x1A004000, 70000);
                Assert.Equal(new object[] { 4375, 69, 4353, 0x1A015000u, (byte)7, 2u, 0x1A004000u, 0 },
                    new object[] { h.totaldataline, h.writecount, h.firstdataline, h.flash_addr, h.blocks, h.baseblock, h.base_flash_addr, ui.Get<int>("BANK_SEL") });
                // The block count depends on both size and bank: 20000 bytes give 6 in the 0x1A
                // bank but 8 in the 0x1B bank.
                Assert.Equal((byte)7, analyse(0x1A004000, 60000).blocks);
                Assert.Equal((byte)6, analyse(0x1A004000, 20000).blocks);
                Assert.Equal((byte)8, analyse(0x1B000000, 20000).blocks);
                Assert.Equal(new object[] { 2, 2, 65, 0x1A004400u }, new object[] { analyse(0x1A004000, 1040).writecount,
                    ui.Get<STRUC_HEX>("hexfile").writecount, ui.Get<STRUC_HEX>("hexfile").firstdataline, ui.Get<STRUC_HEX>("hexfile").flash_addr });
            }
        }

        [Fact]
        public void EncodeData_pads_the_last_chunk_steps_back_and_DecodeData_checks_the_sum()
        {
            using (var ui = new Ui("Form2"))
            {
                byte[] data = Hex.Image(160, 9);
                // Ten lines of 32 hex digits hold the 160 data bytes.
                File.WriteAllLines(@"C:\fwtemp\datafile", Enumerable.Range(0, 10).Select(i => BitConverter.ToString(data, i * 16, 16).Replace("-", "")));
                // Reflection writes by-ref results back into this array, so args holds the outputs
                // after the call.
                var args = new object[] { new byte[1440], 1, 0u, 0u };
                ui.Call("EncodeData", args);
                byte[] encoded = (byte[])args[0];
                Assert.Equal(-63, (int)args[1]);
                // The 160 data bytes are padded with 352 bytes of 0xFF up to 512; the fourth value
                // is the sum of 512 bytes of 0xFF.
                Assert.Equal((uint)(data.Sum(b => b) + 352 * 0xFF), (uint)args[2]);
                Assert.Equal(512u * 0xFF, (uint)args[3]);

                var decoded = new byte[512];
                for (int i = 0; i < 11; i++)
                {
                    // Each of the 11 lines takes 63 encoded characters and yields 45 bytes, 495
                    // bytes in all.
                    var line = new object[] { encoded, i * 63, decoded, i * 45 };
                    ui.Call("uudecode", line);
                }
                // 160 data bytes plus 335 padding bytes fill the 495 decoded bytes.
                Assert.Equal(data.Concat(Enumerable.Repeat((byte)0xFF, 335)), decoded.Take(495));
                Assert.True((bool)ui.Call("DecodeData", encoded, (uint)args[2]));
                // A sum one too high must be refused.
                Assert.False((bool)ui.Call("DecodeData", encoded, (uint)args[2] + 1));
            }
        }
    }
}
