/*
 * A Windows Forms tool that flashes a firmware image to a device over Ethernet by driving external
 * programs. At start-up it lists PCI network adapters with IPv4 addresses and starts a background
 * loop that waits for work. The Update button prepares the run: it checks the file, can restart
 * the adapter with netsh, and pins the target address to a fixed MAC in the ARP table, moving to
 * the next last octet when that fails. It then extracts the tools from Data.bin into C:\fwtemp,
 * makes C:\fwtemp\firmware.hex available, and hands off by setting UpdateStep and Threadrun. The
 * loop runs StartUpdateFW, which calls FM.exe for erase, programming and verify and picks the next
 * step from its output. The threads share only plain fields, which timer1_Tick copies to the
 * screen; when a run ends, InitialHandle resets them and deletes C:\fwtemp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Diagnostics;
using Microsoft.Win32;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Ionic.Zip;
using System.Linq;
using System.Net;

namespace Firmware_Update_Tool
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Path of the image to flash. It defaults to firmware.fw in the startup folder,
        /// Browser_BTN_Click replaces it, and Update_BTN_Click clears it when the file is missing.
        /// </summary>
        string UpdateFileName = "";
        /// <summary>
        /// Status text set by the update code on both threads; timer1_Tick copies it into
        /// Progress_LB.
        /// </summary>
        string globalRespStr = "";
        /// <summary>
        /// Dotted target address passed to arp and FM.exe. It is built from the four IP fields,
        /// rebuilt with g_ip4 on each retry and emptied by InitialHandle.
        /// </summary>
        string destip = "";
        /// <summary>
        /// Entries are filled in the same order as EthInterface_CB items are added, so a combo box
        /// index is also an index into this array.
        /// </summary>
        IPAddressInfo[] EthCard;
        /// <summary>
        /// Upper bound on address retries. errcnt is shared, so the retries in Update_BTN_Click and
        /// those after FM.exe failures in StartUpdateFW count toward the same 20.
        /// </summary>
        byte maxerrcnt = 20;
        /// <summary>
        /// Run state read by both threads: 0 idle, 1 erase, 2 program, 3 verify, 4 finished OK, -1
        /// failed. timer1_Tick treats 4 and -1 as the end of a run.
        /// </summary>
        int UpdateStep = 0;
        /// <summary>
        /// Request flag polled by backgroundWorker1_DoWork. Setting it true asks for one more
        /// StartUpdateFW call with the current UpdateStep.
        /// </summary>
        bool Threadrun = false;
        /// <summary>
        /// Address of the chosen local adapter, used as the interface argument of the first arp -s
        /// line in ip.bat.
        /// </summary>
        string EthCardIPStr = "";
        /// <summary>
        /// Progress bar value, set only to 0, 25, 50, 75 or 100 and copied to Progress_PB by
        /// timer1_Tick.
        /// </summary>
        int PBarValue = 0;
        /// <summary>
        /// Number of addresses tried after a failure. While it is above zero, timer1_Tick shows
        /// g_ip4 in IP4_TB.
        /// </summary>
        byte errcnt = 0;
        /// <summary>
        /// Last octet of the address now being tried. It is a byte, so stepping from 255 wraps to
        /// 0.
        /// </summary>
        byte g_ip4 = 0;
        /// <summary>
        /// Last octet of the host's own adapter address. Retry stepping skips it so the target
        /// never equals the host.
        /// </summary>
        byte g_EthCardip4;
        /// <summary>
        /// Milliseconds between polls of Threadrun, read from BGWORKER_TB once in the constructor.
        /// </summary>
        int BGWORKERDELAY = 500;
        /// <summary>
        /// Device name passed in the DEVICE(...) argument of every FM.exe call.
        /// </summary>
        string Dev_M3 = "LPC1778ETH";
        string DeviceName = "";
        /// <summary>
        /// Opposite of VERIFY_CKB, refreshed on every timer tick, so the worker thread never reads
        /// the checkbox itself.
        /// </summary>
        bool Disable_Verify = false;
        /// <summary>
        /// Result of the last UnPack_BTN_Click; callers check it before they run irazl.exe.
        /// </summary>
        bool UnPackOK = false;
        /// <summary>
        /// Minimum duration in milliseconds for a program or verify pass. A pass that finishes
        /// sooner is repeated, for example 3000 ms against 5000 ms.
        /// </summary>
        int HEXTIMEOUT = 5000;
        /// <summary>
        /// Start time of the current FM.exe call, used for the 60-second limit in StartUpdateFW.
        /// </summary>
        DateTime time_start = DateTime.Now;
        DateTime time_end = DateTime.Now;
        /// <summary>
        /// Start and end of the programming pass, compared with HEXTIMEOUT.
        /// </summary>
        DateTime hex_start = DateTime.Now;
        DateTime hex_end = DateTime.Now;
        /// <summary>
        /// Start and end of the verify pass, compared with HEXTIMEOUT.
        /// </summary>
        DateTime ver_start = DateTime.Now;
        DateTime ver_end = DateTime.Now;
        /// <summary>
        /// Selects the language of messages: 0 uses the Chinese strings and any other value the
        /// English ones.
        /// </summary>
        int lang = 1; //0:Chinese 1:English
        /// <summary>
        /// Name of the last qualifying adapter seen by GetEthInterface. The name for each entry is
        /// stored in EthCard instead.
        /// </summary>
        string ConnectionName;

        /// <summary>
        /// The order matters. The adapter list must be filled before AutoDropDownWidthComboBox
        /// measures it, and the worker starts last, once the delay values are parsed, for example
        /// "500" becomes 500 ms.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
            GetEthInterface();
            AutoDropDownWidthComboBox();
            FilePath_TB.Text = Application.StartupPath + "\\firmware.fw";
            UpdateFileName = FilePath_TB.Text;
            DeviceName = Dev_M3;
            BGWORKERDELAY = Convert.ToInt16(BGWORKER_TB.Text);
            HEXTIMEOUT = Convert.ToInt16(HEXTIMEOUT_TB.Text);
            // The worker loop never returns, so it runs for the whole life of the form and idles
            // until Threadrun is set.
            backgroundWorker1.RunWorkerAsync();
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Ends any FM process and removes C:\fwtemp, so extracted tools and generated batch
            // files do not outlive the program.
            Del_firmwareHex();
        }

        /// <summary>
        /// Rebuilds the adapter list. Only adapters whose registry Connection key has a
        /// PnpInstanceID starting with "PCI" are kept. Each IPv4 address of such an adapter becomes
        /// one entry, so an adapter with two addresses shows up twice.
        /// </summary>
        private void GetEthInterface()
        {
            EthInterface_CB.Items.Clear();
            ConnectionName = "";
            NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();
            // Thirty-two fixed slots. IPAddressInfo must be a value type, because its fields are
            // set on the array elements without constructing them.
            EthCard = new IPAddressInfo[32];
            for (int i = 0; i < EthCard.Length; i++)
            {
                EthCard[i].ipaddr = new byte[4];
                Array.Clear(EthCard[i].ipaddr, 0, 4);
                EthCard[i].macaddr = new byte[6];
                Array.Clear(EthCard[i].macaddr, 0, 6);
                EthCard[i].cardname = "";
                EthCard[i].ipaddrStr = "";
                EthCard[i].macaddrStr = "";
                EthCard[i].ConnectionName = "";
            }
            int index = 0;
            foreach (NetworkInterface adapter in adapters)
            {
                string reg_key = "SYSTEM\\\\CurrentControlSet\\\\Control\\\\Network\\\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\\\" + adapter.Id + "\\Connection";
                // The key is opened read-only. Adapters without this key return null and are
                // skipped.
                RegistryKey connection_key = Registry.LocalMachine.OpenSubKey(reg_key, false);

                if (connection_key != null)
                {

                    string pnp_instance_id = connection_key.GetValue("PnpInstanceID", "").ToString();
                    int media_sub_type = Convert.ToInt32(connection_key.GetValue("MediaSubType", 0)); 

                    // The prefix test needs at least four characters, so an empty PnpInstanceID is
                    // skipped.
                    if (pnp_instance_id.Length > 3 &&
                        pnp_instance_id.Substring(0, 3) == "PCI")
                    {
                        byte[] mac = adapter.GetPhysicalAddress().GetAddressBytes();
                        String cardname = adapter.Description;
                        ConnectionName = adapter.Name;

                        // Walks every unicast address. Loopback and IPv6 entries are filtered out
                        // below.
                        for (int i = 0; i < adapter.GetIPProperties().UnicastAddresses.Count; i++)
                        {
                            var adapterAddr = adapter.GetIPProperties().UnicastAddresses[i];
                            // 過濾出非127.0.0.1的IP地址
                            if (!IPAddress.IsLoopback(adapterAddr.Address) && adapterAddr.Address.AddressFamily != AddressFamily.InterNetworkV6)
                            {
                                byte[] v4Bys = adapterAddr.Address.GetAddressBytes();
                                // Addresses whose first two bytes are 0xA9 and 0xFE are skipped
                                // and get no entry.
                                if (v4Bys[0] == 0xA9 && v4Bys[1] == 0xFE) continue;
                                Array.Copy(v4Bys, EthCard[index].ipaddr, 4);
                                Array.Copy(mac, EthCard[index].macaddr, 6);
                                EthCard[index].ConnectionName = ConnectionName;
                                EthCard[index].cardname = cardname;
                                EthCard[index].ipaddrStr = EthCard[index].ipaddr[0].ToString() + "." + EthCard[index].ipaddr[1].ToString() + "." + EthCard[index].ipaddr[2].ToString() + "." + EthCard[index].ipaddr[3].ToString();
                                EthCard[index].macaddrStr = EthCard[index].macaddr[0].ToString("X2") + "-" + EthCard[index].macaddr[1].ToString("X2") + "-" + EthCard[index].macaddr[2].ToString("X2") + "-" + EthCard[index].macaddr[3].ToString("X2") + "-" + EthCard[index].macaddr[4].ToString("X2") + "-" + EthCard[index].macaddr[5].ToString("X2");
                                index++;
                                string itemStr = "[" + v4Bys[0].ToString() + "." + v4Bys[1].ToString() + "." + v4Bys[2].ToString() + "." + v4Bys[3].ToString() + "] [" + ConnectionName + "] [" + cardname + "]";
                                EthInterface_CB.Items.Add(itemStr);
                                // Set on every add, so SelectedIndexChanged fires and the IP
                                // fields take the first entry's prefix.
                                EthInterface_CB.SelectedIndex = 0;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Widens the drop-down to fit the widest item text. It selects each item in turn to
        /// measure it, which fires SelectedIndexChanged every time, and ends on item 0. An empty
        /// list is left without a selection, because setting index 0 on it throws.
        /// </summary>
        private void AutoDropDownWidthComboBox()
        {
            int intMaxLength = 0;
            Graphics g = CreateGraphics();
            for (int i = 0; i < EthInterface_CB.Items.Count; i++)
            {
                EthInterface_CB.SelectedIndex = i;
                SizeF sf = g.MeasureString(EthInterface_CB.Text, EthInterface_CB.Font);
                if (intMaxLength < sf.Width)
                    intMaxLength = (int)sf.Width;
            }
            EthInterface_CB.DropDownWidth = EthInterface_CB.Width;
            if (EthInterface_CB.DropDownWidth < intMaxLength)
                EthInterface_CB.DropDownWidth = intMaxLength;
            if (EthInterface_CB.Items.Count > 0)
                EthInterface_CB.SelectedIndex = 0;
        }

        /// <summary>
        /// Copies the first three octets of the chosen adapter into the IP fields and leaves IP4_TB
        /// as it is, so the target is placed in the adapter's own /24 range. It also keeps the
        /// adapter's last octet and full address for later use.
        /// </summary>
        private void EthInterface_CB_SelectedIndexChanged(object sender, EventArgs e)
        {
            IP1_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[0].ToString();
            IP2_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[1].ToString();
            IP3_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[2].ToString();
            g_EthCardip4 = EthCard[EthInterface_CB.SelectedIndex].ipaddr[3];
            EthCardIPStr = EthCard[EthInterface_CB.SelectedIndex].ipaddrStr;
        }

        /// <summary>
        /// Lets digits and control keys such as Backspace through and drops every other typed
        /// character.
        /// </summary>
        private void IP1_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Keeps the value within 0 to 255. Out-of-range text such as "300" is replaced by "0" and
        /// a message is shown; that replacement raises this handler again, and "0" passes. An empty
        /// field is allowed.
        /// </summary>
        private void IP1_TB_TextChanged(object sender, EventArgs e)
        {
            int keyvalStart = 0;
            int keyvalEnd = 255;
            if (IP1_TB.Text != "")
            {
                if (Int32.Parse(IP1_TB.Text) < keyvalStart || Int32.Parse(IP1_TB.Text) > keyvalEnd)
                {
                    IP1_TB.Text = keyvalStart.ToString();
                    MessageBox.Show("Range: " + keyvalStart + "~" + keyvalEnd);
                }
            }
        }

        /// <summary>
        /// Same key filter as IP1_TB_KeyPress, applied to the second octet.
        /// </summary>
        private void IP2_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same 0 to 255 check as IP1_TB_TextChanged, applied to the second octet.
        /// </summary>
        private void IP2_TB_TextChanged(object sender, EventArgs e)
        {
            int keyvalStart = 0;
            int keyvalEnd = 255;
            if (IP2_TB.Text != "")
            {
                if (Int32.Parse(IP2_TB.Text) < keyvalStart || Int32.Parse(IP2_TB.Text) > keyvalEnd)
                {
                    IP2_TB.Text = keyvalStart.ToString();
                    MessageBox.Show("Range: " + keyvalStart + "~" + keyvalEnd);
                }
            }
        }

        /// <summary>
        /// Same key filter, applied to the third octet.
        /// </summary>
        private void IP3_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same 0 to 255 check, applied to the third octet.
        /// </summary>
        private void IP3_TB_TextChanged(object sender, EventArgs e)
        {
            int keyvalStart = 0;
            int keyvalEnd = 255;
            if (IP3_TB.Text != "")
            {
                if (Int32.Parse(IP3_TB.Text) < keyvalStart || Int32.Parse(IP3_TB.Text) > keyvalEnd)
                {
                    IP3_TB.Text = keyvalStart.ToString();
                    MessageBox.Show("Range: " + keyvalStart + "~" + keyvalEnd);
                }
            }
        }

        /// <summary>
        /// Same key filter. The designer also attaches it to BGWORKER_TB, UDPTXDELAY_TB and
        /// HEXTIMEOUT_TB.
        /// </summary>
        private void IP4_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (char.IsDigit(e.KeyChar) || char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Always reads IP4_TB, whichever control raised the event. When the hidden tuning boxes
        /// raise it, IP4_TB is validated, not the box that changed.
        /// </summary>
        private void IP4_TB_TextChanged(object sender, EventArgs e)
        {
            int keyvalStart = 0;
            int keyvalEnd = 255;
            if (IP4_TB.Text != "")
            {
                if (Int32.Parse(IP4_TB.Text) < keyvalStart || Int32.Parse(IP4_TB.Text) > keyvalEnd)
                {
                    IP4_TB.Text = keyvalStart.ToString();
                    MessageBox.Show("Range: " + keyvalStart + "~" + keyvalEnd);
                }
            }
        }

        /// <summary>
        /// The filter offers .hex only while HEX_CKB is checked. The name tests run in order: "ed"
        /// and "ry" only reveal hidden controls and never select a file. For example, "updated.fw"
        /// contains "ed", so it shows the extra buttons and is not taken as the image.
        /// </summary>
        private void Browser_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            if (HEX_CKB.Checked)
            {
                openFileDialog1.Filter = "HEX File|*.hex|Firmware File|*.fw"; //對話方塊上直接選擇關聯選項
            }
            else
            {
                openFileDialog1.Filter = "Firmware File|*.fw";
            }
            openFileDialog1.InitialDirectory = Application.StartupPath;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The last element after splitting on backslashes is the bare file name.
                string[] path = openFileDialog1.FileName.Split('\\');
                if (path[path.Length - 1].Contains("ed"))    //secret mode
                {
                    Compress_BTN.Visible = true;
                    UnCompress_BTN.Visible = true;
                    UnPack_BTN.Visible = true;
                    Pack_BTN.Visible = true;
                }
                else if (path[path.Length - 1].Contains("ry"))
                {
                    UDPTXDELAY_TB.Visible = true;
                    errcnt_LB.Visible = true;
                    BGWORKER_TB.Visible = true;
                    HEXTIMEOUT_TB.Visible = true;
                    VERIFY_CKB.Visible = true;
                    HEX_CKB.Visible = true;
                    VERIFY_CKB_LB.Visible = true;
                    HEX_CKB_LB.Visible = true;
                }
                else if (path[path.Length - 1].Contains(".fw"))
                {
                    // The dialog has CheckFileExists off, so a typed name may not exist; that is
                    // tested here before the path is accepted.
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        UpdateFileName = openFileDialog1.FileName;
                        FilePath_TB.Text = openFileDialog1.FileName;
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            MessageBox.Show("檔案不存在!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show("File doesn't exist!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
                else if (HEX_CKB.Checked && path[path.Length - 1].Contains(".hex"))
                {
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        UpdateFileName = openFileDialog1.FileName;
                        FilePath_TB.Text = openFileDialog1.FileName;
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            MessageBox.Show("檔案不存在!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show("File doesn't exist!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts a chosen .hex or .bin with irazl.exe in mode 1. The tools are extracted first,
        /// because Call_Izari runs irazl.exe from C:\fwtemp. InitialHandle then resets the form and
        /// deletes that folder.
        /// </summary>
        private void Compress_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "hex file|*.hex|bin file|*.bin";
            openFileDialog1.InitialDirectory = Application.StartupPath;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK && File.Exists(openFileDialog1.FileName))
            {
                UnPack_BTN_Click(null, null);
                if (UnPackOK) Call_Izari(1, openFileDialog1.FileName);
                InitialHandle();
            }
        }

        /// <summary>
        /// Same flow as Compress_BTN_Click, but with a .fw input and irazl.exe mode 3.
        /// </summary>
        private void UnCompress_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "fw file|*.fw";
            openFileDialog1.InitialDirectory = Application.StartupPath;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK && File.Exists(openFileDialog1.FileName))
            {
                UnPack_BTN_Click(null, null);
                if (UnPackOK) Call_Izari(3, openFileDialog1.FileName);
                InitialHandle();
            }
        }

        /// <summary>
        /// The existence check looks in Application.StartupPath. AddFile and Save use bare names,
        /// which are resolved against the current working directory. Data.bin is written as a
        /// password-protected zip.
        /// </summary>
        private void Pack_BTN_Click(object sender, EventArgs e)
        {
            if (!File.Exists(Application.StartupPath + "\\FM.EXE") 
                || !File.Exists(Application.StartupPath + "\\FlashMagicARMCortexEthernet.dll")
                || !File.Exists(Application.StartupPath + "\\irazl.exe"))
            {
                if (lang == 0)
                {
                    MessageBox.Show("檔案不存在!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("File doesn't exist!!", "Firmware Path", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            string zipName = "Data.bin";
            using (ZipFile zip = new ZipFile())
            {
                zip.Password = "<ZIP_PASSWORD>";
                zip.AddFile("FM.EXE");
                zip.AddFile("irazl.exe");
                zip.AddFile("FlashMagicARMCortexEthernet.dll");
                zip.Save(zipName);
            }
        }

        /// <summary>
        /// Extracts every entry of Data.bin, read from the current working directory, into
        /// c:\fwtemp and overwrites existing files. A failure shows a message and clears UnPackOK,
        /// which callers check before they run the tools.
        /// </summary>
        private void UnPack_BTN_Click(object sender, EventArgs e)
        {
            try
            {
                string zipName = "Data.bin";
                string filepath = "c:\\fwtemp";
                using (ZipFile zip = ZipFile.Read(zipName))
                {
                    foreach (ZipEntry e1 in zip)
                    {
                        e1.Password = "<ZIP_PASSWORD>";
                        e1.Extract(filepath, ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                UnPackOK = true;
            }
            catch (System.Exception)
            {
                UnPackOK = false;
                MessageBox.Show("Ionic.Zip Error!!", "Error Messages", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        /// <summary>
        /// Prepares one update run on the UI thread and then hands off to the worker. Every failure
        /// path goes through ErrorHandle, which re-enables the fields disabled here.
        /// </summary>
        private void Update_BTN_Click(object sender, EventArgs e)
        {
            bool callOK = true;
            this.Cursor = Cursors.WaitCursor;
            globalRespStr = "";
            PBarValue = 0;
            Field_Enable(false);
            destip = IP1_TB.Text + "." + IP2_TB.Text + "." + IP3_TB.Text + "." + IP4_TB.Text;
            // The folder must exist before Add_IP_ToARPTable writes ip.bat into it.
            Directory.CreateDirectory("C:\\fwtemp");
            if (!File.Exists(UpdateFileName))
            {
                ErrorHandle();
                UpdateFileName = "";
                if (lang == 0)
                {
                    MessageBox.Show("檔案不存在!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("File doesn't exist!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                return;
            }
            //reboot eth card avoid timestamp overflow
            if (ReInitETH_CKB.Checked)
            {
                // The adapter is restarted only when GetOS reports 1; on other versions the
                // checkbox has no effect.
                if (GetOS() == 1)
                {
                    // The adapter is disabled first; it is re-enabled only if the disable call
                    // produced no output.
                    if (ChangeNetworkConnectionStatus(false, EthCard[EthInterface_CB.SelectedIndex].ConnectionName))
                    {
                        callOK = ChangeNetworkConnectionStatus(true, EthCard[EthInterface_CB.SelectedIndex].ConnectionName);
                        if (!callOK)
                        {
                            ErrorHandle();
                            if (lang == 0)
                            {
                                MessageBox.Show("網卡啟用失敗1 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                MessageBox.Show("NIC Error 1 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            return;
                        }
                    }
                    else
                    {
                        ErrorHandle();
                        if (lang == 0)
                        {
                            MessageBox.Show("網卡啟用失敗2 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show("NIC Error 2 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return;
                    }
                    // Gives the re-enabled adapter five seconds before the ARP commands run.
                    Thread.Sleep(5000);
                }
            }
            // Makes up to maxerrcnt attempts. Each failure clears the ARP cache and tries the next
            // last octet. As timer1_Tick does during retries, the field shows the address tried, so
            // the next +1 starts from it.
            while (errcnt < maxerrcnt)
            {
                callOK = Add_IP_ToARPTable(1);
                if (callOK) break;
                Del_ARPTable();
                g_ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                if (g_ip4 == g_EthCardip4) g_ip4++;
                destip = IP1_TB.Text + "." + IP2_TB.Text + "." + IP3_TB.Text + "." + g_ip4.ToString();
                IP4_TB.Text = g_ip4.ToString();
                errcnt++;
            }
            // After all attempts fail, the last octet is stepped once more, so the next click
            // starts from a new address.
            if(errcnt >= maxerrcnt)
            {
                ErrorHandle();
                if (lang == 0)
                {
                    MessageBox.Show("新增IP至ARP table失敗!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Add to ARP table Error !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                byte ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                IP4_TB.Text = ip4.ToString();
                return;
            }

            // The tools are extracted only after the ARP step succeeds. irazl.exe and FM.exe must
            // be in C:\fwtemp before they are called.
            UnPack_BTN_Click(null, null);
            if (!UnPackOK)
            {
                ErrorHandle();
                return;
            }
            // In HEX mode the chosen file is copied to the fixed name StartUpdateFW reads.
            // Otherwise irazl.exe mode 2 handles the .fw file, and success depends on its output.
            if (HEX_CKB.Checked)
            {
                string fw_path = "C:\\fwtemp\\firmware.hex";
                File.Copy(UpdateFileName, fw_path, true);
            }
            else
            {
                callOK = Call_Izari(2, UpdateFileName);
                if(!callOK)
                {
                    ErrorHandle();
                    if (lang == 0)
                    {
                        MessageBox.Show("檔案設定失敗!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("Unzip File Error !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return;
                }
            }
            PBarValue = 25;
            if (lang == 0)
            {
                globalRespStr = "開始連線";
            }
            else
            {
                globalRespStr = "Connecting";
            }
            // UpdateStep is set before Threadrun, so the worker never sees the request without the
            // step it belongs to. The fields stay disabled until timer1_Tick sees step 4 or -1.
            UpdateStep = 1;
            Threadrun = true;
        }

        /// <summary>
        /// Threadrun is cleared before StartUpdateFW runs. A step that sets it true again to ask
        /// for the next step is therefore not overwritten. Each following step starts within one
        /// BGWORKERDELAY of the last one ending.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                if (Threadrun)
                {
                    Threadrun = false;
                    StartUpdateFW();
                }
                Thread.Sleep(BGWORKERDELAY);
            }
        }

        /// <summary>
        /// Runs on the UI thread at the Timer's default interval and is the only place that moves
        /// worker results onto controls.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Progress_LB.Text = globalRespStr;
            Progress_PB.Value = PBarValue;
            Disable_Verify = !VERIFY_CKB.Checked;
            if (errcnt > 0)
            {
                // Shows the octet now being tried, so the next +1 step in either retry loop starts
                // from it.
                IP4_TB.Text = g_ip4.ToString();
            }
            errcnt_LB.Text = errcnt.ToString();
            // Ends the run once. On GetOS() == 1 the last octet is advanced for the next run.
            // InitialHandle sets UpdateStep back to 0, so later ticks do not repeat this.
            if (UpdateStep == 4 || UpdateStep == -1)
            {
                if (GetOS() == 1)
                {
                    g_ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                    IP4_TB.Text = g_ip4.ToString();
                }
                InitialHandle();
            }
        }

        /// <summary>
        /// Runs C:\fwtemp\irazl.exe with the mode and a quoted path, for example `2
        /// "D:\fw\firmware.fw"`, and reports success only when stdout contains the expected word.
        /// Because "UnCompressOK" contains "CompressOK", mode 1 also counts that output as success.
        /// </summary>
        private bool Call_Izari(int type, String filename)
        {
            string output = "";
            bool calzariok = false;
            /*
             typehelp: 1->hex to fw; 2->unzip fw (extractfiles) 3->fw to hex
             filenamehelp:  1-> hex filename; 2->fw filename; 3-> fw filename;
             for arm flash magic
             */
            Process proc = new Process();
            proc.StartInfo.FileName = "C:\\fwtemp\\irazl.exe";
            proc.StartInfo.Arguments = type.ToString() + " \"" + filename + "\"";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;

            proc.Start();

            // Stdout is read to the end before WaitForExit, so a full output pipe cannot block the
            // child while this thread waits.
            output += proc.StandardOutput.ReadToEnd();

            proc.WaitForExit();
            proc.Close();
            if (type == 1 && output.Contains("CompressOK"))
            {
                calzariok = true;
                MessageBox.Show("Compress OK");
            }
            if (type == 2 && output.Contains("UnCompressOK"))
            {
                calzariok = true;
            }
            if (type == 3 && output.Contains("UnCompressOK"))
            {
                calzariok = true;
                MessageBox.Show("UnCompress OK");
            }
            return calzariok;
        }

        /// <summary>
        /// Best-effort cleanup: ends any process named FM (FM.exe), then removes
        /// C:\fwtemp. If the folder delete fails, only the listed files are removed, so other files
        /// may remain.
        /// </summary>
        private void Del_firmwareHex()
        {
            string folder = "C:\\fwtemp";
            /* 檢查程序是否還在執行，以便強制結束程序 */
            Process[] processes = Process.GetProcesses();
            foreach (Process proc in processes)
            {
                try
                {
                    if (
                        proc.ProcessName.Equals("FM",
                        StringComparison.InvariantCultureIgnoreCase)
                        )
                    {
                        // Waits up to one second for FM to exit on its own, then asks its window
                        // to close and kills it.
                        proc.WaitForExit(1000);
                        proc.CloseMainWindow();
                        proc.Kill();
                    }
                }
                catch (InvalidOperationException)
                {
                    // The process ended while the list was walked, so it has no name to read.
                }
            }
            if (Directory.Exists(folder))
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (System.Exception)
                {
                    // Waits two seconds for handles to be released, then removes the known files
                    // one by one.
                    Thread.Sleep(2000);
                    string[] files = { "C:\\fwtemp\\firmware.hex", "C:\\fwtemp\\irazl.exe", 
                                         "C:\\fwtemp\\FM.EXE", "C:\\fwtemp\\FlashMagicARMCortexEthernet.dll",
                                         "C:\\fwtemp\\iperr.txt", "C:\\fwtemp\\ip.bat"};
                    foreach (string file in files)
                    {
                        if (File.Exists(file))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets the shared run state, re-enables the fields and deletes C:\fwtemp, extracted
        /// tools included. Any later step needs Data.bin extracted again.
        /// </summary>
        private void InitialHandle()
        {
            Threadrun = false;
            UpdateStep = 0;
            errcnt = 0;
            g_ip4 = 0;
            Field_Enable(true);       
            Del_firmwareHex();
            destip = "";
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Also clears the status text and the progress value, so the timer shows an empty, zeroed
        /// bar.
        /// </summary>
        private void ErrorHandle()
        {
            InitialHandle();
            globalRespStr = "";
            PBarValue = 0;
        }

        /// <summary>
        /// Turns the IP fields, the adapter list, Browse and Update on or off together, so no
        /// second run can start during an update.
        /// </summary>
        private void Field_Enable(bool boolvaule)
        {
            IP1_TB.Enabled = boolvaule;
            IP2_TB.Enabled = boolvaule;
            IP3_TB.Enabled = boolvaule;
            IP4_TB.Enabled = boolvaule;
            Browser_BTN.Enabled = boolvaule;
            Update_BTN.Enabled = boolvaule;
            EthInterface_CB.Enabled = boolvaule;
        }

        /// <summary>
        /// Pings destip twice with a one-second timeout. Output containing "TTL" appears only in
        /// reply lines, so its absence means no host answered.
        /// </summary>
        private bool Check_IP_BeUsed()
        {
            bool ipused = true;
            string sRespStr = "";
            Process proc = new Process();
            proc.StartInfo.FileName = "cmd.exe";
            proc.StartInfo.Arguments = "/c ping -n 2 -w 1000 " + destip;
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;

            proc.Start();
            proc.StandardInput.AutoFlush = true;
            sRespStr += proc.StandardOutput.ReadToEnd();

            if(!sRespStr.Contains("TTL"))
            {
                ipused = false;
            }

            proc.WaitForExit();
            proc.Close();
            return ipused;
        }

        /// <summary>
        /// Writes and runs C:\fwtemp\ip.bat. The batch clears the ARP cache, maps destip to a fixed
        /// MAC (first bound to the local adapter address, then without), and looks the address up
        /// again. Success means the lookup found it.
        /// </summary>
        private bool Add_IP_ToARPTable(int step)
        {
            // Removes an old marker first, so a failure from an earlier attempt is not counted
            // again.
            if(File.Exists("C:\\fwtemp\\iperr.txt"))
            {
                File.Delete("C:\\fwtemp\\iperr.txt");
            }
            /* 建立.bat檔，寫入ARP命令 */
            string bat_path = "C:\\fwtemp\\ip.bat";
            FileStream fs = new FileStream(bat_path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("cls");
            sw.WriteLine("@echo on");
            sw.WriteLine("arp -d");
            sw.WriteLine("arp -s " + destip + " 0c-1d-12-e0-1f-10 " + EthCardIPStr);
            sw.WriteLine("arp -s " + destip + " 0c-1d-12-e0-1f-10");
            sw.WriteLine("arp -a " + destip);
            sw.WriteLine("arp -a | find \"" + destip + "\"");
            // find sets errorlevel 1 when no line matched, so the marker file exists only when the
            // entry is missing.
            sw.WriteLine("if errorlevel 1 echo.empty > C:\\fwtemp\\iperr.txt");
            sw.Close();

            /* 執行 .Bat 檔 */ 
            bool ipready = true; 
            Process proc = new Process();
            proc.StartInfo.FileName = "C:\\fwtemp\\ip.bat";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
            proc.Close();

            if(File.Exists("C:\\fwtemp\\iperr.txt"))
            {
                ipready = false;
            }
            else
            {
                ipready = true;
            }
            return ipready;
        }

        /// <summary>
        /// Clears the whole ARP cache twice, with arp -d and with netsh, through a generated
        /// C:\fwtemp\delarp.bat.
        /// </summary>
        private void Del_ARPTable()
        {            
            /* 建立.bat檔，寫入ARP命令 */
            string bat_path = "C:\\fwtemp\\delarp.bat";
            FileStream fs = new FileStream(bat_path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("cls");
            sw.WriteLine("@echo on");
            sw.WriteLine("arp -d");
            sw.WriteLine("netsh interface ip delete arpcache");
            sw.Close();

            /* 執行 .Bat 檔 */
            Process proc = new Process();
            proc.StartInfo.FileName = "C:\\fwtemp\\delarp.bat";
            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;
            proc.Start();
            proc.WaitForExit();
            proc.Close();
        }

        /// <summary>
        /// Runs FM.exe once for the current UpdateStep and reads its output to choose the next
        /// state. It requests the next call by setting UpdateStep and Threadrun, and ends a run
        /// with 4 or -1. All results reach the UI through shared fields only.
        /// </summary>
        private void StartUpdateFW()
        {
            Process proc = new Process();
            proc.StartInfo.FileName = "C:\\fwtemp\\FM.exe";
            string filename = "C:\\fwtemp\\firmware.hex";
            // Without C:\fwtemp\firmware.hex no step can run, so the run is marked failed.
            if(!File.Exists(filename))
            {
                UpdateFileName = "";
                if (lang == 0)
                {
                    MessageBox.Show("檔案不存在!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("File doesn't exist!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                UpdateStep = -1;
                return;
            }
            switch (UpdateStep)
            {
                case 1://erase sector
                    proc.StartInfo.Arguments = "ETHERNET(" + destip + ", 0c-1d-12-e0-1f-10, " + UDPTXDELAY_TB.Text + ") DEVICE(" + DeviceName + ", 0, 0) ERASE(DEVICE, PROTECTISP)";
                    break;
                case 2://burn file
                    proc.StartInfo.Arguments = "ETHERNET(" + destip + ", 0c-1d-12-e0-1f-10, " + UDPTXDELAY_TB.Text + ") DEVICE(" + DeviceName + ", 0, 0) HEXFILE(" + filename + ", NOCHECKSUMS, NOFILL, PROTECTISP)";
                    break;
                case 3://verify
                    proc.StartInfo.Arguments = "ETHERNET(" + destip + ", 0c-1d-12-e0-1f-10, " + UDPTXDELAY_TB.Text + ") DEVICE(" + DeviceName + ", 0, 0) VERIFY(" + filename + ", NOCHECKSUMS)";
                    break;
            }

            proc.StartInfo.UseShellExecute = false;
            proc.StartInfo.RedirectStandardInput = true;
            proc.StartInfo.RedirectStandardOutput = true;
            proc.StartInfo.RedirectStandardError = true;
            proc.StartInfo.CreateNoWindow = true;

            proc.Start();
            proc.StandardInput.AutoFlush = true;
            time_start = DateTime.Now;
            String str = "";
            while (true)
            {
                Thread.Sleep(100);
                // Lines are appended without a separator, so each phrase test below searches all
                // output read so far.
                str += proc.StandardOutput.ReadLine();
                time_end = DateTime.Now;
                TimeSpan ts = time_end - time_start;
                int intervalVal = (int)ts.TotalMilliseconds;
                // After 60 seconds from the start of this call the run is marked failed and the
                // ARP cache is cleared.
                if(intervalVal>60000)
                {
                    if (lang == 0)
                    {
                        globalRespStr = "更新失敗";
                    }
                    else
                    {
                        globalRespStr = "Update Failed";
                    }
                    UpdateStep = -1;
                    Threadrun = false;
                    Del_ARPTable();
                    break;
                }
                try
                {
                    // No outcome is judged until FM.exe has reported "Device selected".
                    if (str.Length > 0 && str.Contains("Device selected"))
                    {
                        // A finished erase moves on to programming after a one-second pause and
                        // starts the HEXTIMEOUT clock.
                        if (str.Contains("Erase complete"))
                        {
                            if (lang == 0)
                            {
                                globalRespStr = "檔案已抹除";
                            }
                            else
                            {
                                globalRespStr = "Downloading";
                            }
                            PBarValue = 50;
                            Thread.Sleep(1000);
                            hex_start = DateTime.Now;
                            UpdateStep = 2;
                            Threadrun = true;
                            break;
                        }
                        if (str.Contains("Hex file programming complete"))
                        {
                            hex_end = DateTime.Now;
                            TimeSpan hextsTS = hex_end - hex_start;
                            int hextsTSint = (int)hextsTS.TotalMilliseconds;
                            // Disable_Verify is the opposite of VERIFY_CKB.Checked and is copied
                            // on each timer tick. When it is true ("Verify" unchecked), the
                            // sequence ends here with step 4 and no verify run.
                            if (Disable_Verify)
                            {
                                // A programming pass shorter than HEXTIMEOUT is repeated. For
                                // example, 3000 ms against 5000 ms runs step 2 again, while 6000
                                // ms ends the run.
                                if (hextsTSint < HEXTIMEOUT)
                                {
                                    hex_start = DateTime.Now;
                                    UpdateStep = 2;
                                    Threadrun = true;
                                }
                                else
                                {
                                    if (lang == 0)
                                    {
                                        globalRespStr = "更新完成";
                                    }
                                    else
                                    {
                                        globalRespStr = "Update OK";
                                    }
                                    PBarValue = 100;
                                    UpdateStep = 4;
                                    Threadrun = false;
                                    Del_ARPTable();
                                }
                                break;
                            }
                            else
                            {
                                // With verify enabled, a long enough programming pass moves to
                                // step 3; a short one repeats step 2. Threadrun is set in both
                                // cases.
                                if (hextsTSint < HEXTIMEOUT)
                                {
                                    hex_start = DateTime.Now;
                                    UpdateStep = 2;
                                }
                                else
                                {
                                    if (lang == 0)
                                    {
                                        globalRespStr = "檔案已燒錄";
                                    }
                                    else
                                    {
                                        globalRespStr = "Verifying";
                                    }
                                    PBarValue = 75;
                                    Thread.Sleep(1000);
                                    ver_start = DateTime.Now;
                                    UpdateStep = 3;
                                }
                                Threadrun = true;
                                break;
                            }
                        }
                        if (str.Contains("Verify passed"))
                        {
                            ver_end = DateTime.Now;
                            TimeSpan verTS = ver_end - ver_start;
                            int verTSint = (int)verTS.TotalMilliseconds;
                            // A verify pass shorter than HEXTIMEOUT is repeated in the same way;
                            // otherwise the run ends at step 4.
                            if (verTSint < HEXTIMEOUT)
                            {
                                ver_start = DateTime.Now;
                                UpdateStep = 3;
                                Threadrun = true;
                            }
                            else
                            {
                                if (lang == 0)
                                {
                                    globalRespStr = "檔案已抹除";
                                }
                                else
                                {
                                    globalRespStr = "Update OK";
                                }
                                PBarValue = 100;
                                UpdateStep = 4;
                                Threadrun = false;
                                Del_ARPTable();
                            }
                            break;
                        }
                        // This test must come before the general "failed" test, because "Erase
                        // failed" also contains "failed". The erase is retried on the same address
                        // and does not add to errcnt.
                        if (str.Contains("Erase failed"))
                        {
                            Thread.Sleep(1000);
                            UpdateStep = 1;
                            Threadrun = true;
                            break;
                        }
                        // Any other failure moves to the next address and adds it to the ARP
                        // table, then restarts from erase. IP4_TB is not written here; timer1_Tick
                        // shows the new g_ip4.
                        if (str.Contains("failed") || str.Contains("invalid"))
                        {
                            if (errcnt < maxerrcnt)
                            {
                                Del_ARPTable();
                                g_ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                                if (g_ip4 == g_EthCardip4) g_ip4++;
                                destip = IP1_TB.Text + "." + IP2_TB.Text + "." + IP3_TB.Text + "." + g_ip4.ToString();
                                Add_IP_ToARPTable(1);
                                UpdateStep = 1;
                                Threadrun = true;
                                errcnt++;
                            }
                            else
                            {
                                if (lang == 0)
                                {
                                    globalRespStr = "更新失敗";
                                }
                                else
                                {
                                    globalRespStr = "Update Failed";
                                }
                                UpdateStep = -1;
                                Threadrun = false;
                                Del_ARPTable();
                            }
                            break;
                        }
                    }
                }
                catch (System.Exception)
                {
                    // Any exception while matching ends the run with UpdateStep -1, which
                    // timer1_Tick picks up.
                    UpdateStep = -1;
                    Threadrun = false;
                    break;
                }
            }
            // After a result has been chosen, waits for FM.exe to exit before the worker polls
            // again.
            proc.WaitForExit();
            proc.Close();
        }

        /// <summary>
        /// Returns 1 only for Windows versions 6.0, 6.1 and 6.2, and 0 for every other version.
        /// That value decides both the adapter restart and the octet advance at the end of a run.
        /// </summary>
        private int GetOS()
        {
            var version = Environment.OSVersion.Version;
            if (version.Major == 5 && version.Minor == 0)
                return 0;   //XP
            if (version.Major == 5 && version.Minor == 1)
                return 0;  //XP
            if (version.Major == 5 && version.Minor == 2)
                return 0;  //Server 2003
            if (version.Major == 6 && version.Minor == 0)
                return 1;  //Vista
            if (version.Major == 6 && version.Minor == 1)
                return 1;  //Win 7
            if (version.Major == 6 && version.Minor == 2)
                return 1;  //Win 8
            return 0;
        }

        /// <summary>
        /// Returns "64bit" or "32bit" depending on Environment.Is64BitOperatingSystem.
        /// </summary>
        private static String GetBit()
        {
            if (Environment.Is64BitOperatingSystem) return "64bit";
            return "32bit";
        }

        /// <summary>
        /// Runs netsh to set the named connection's admin state. For example, disabling "Ethernet"
        /// runs `interface set interface name="Ethernet" admin=DISABLED`. Empty output counts as
        /// success and any output as failure.
        /// </summary>
        private bool ChangeNetworkConnectionStatus(bool enable, String networkConnectionName)
        {
            using (Process process = new Process())
            {
                const string argumentFormat = @"interface set interface name=""{0}"" admin={1}";

                process.EnableRaisingEvents = false;
                process.StartInfo.Arguments = String.Format(argumentFormat, networkConnectionName, (enable) ? "ENABLED" : "DISABLED");
                process.StartInfo.FileName = @"netsh.exe";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.ErrorDialog = false;
                process.StartInfo.RedirectStandardError = false;
                process.StartInfo.RedirectStandardInput = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                string result = process.StandardOutput.ReadToEnd();
                if (result.Trim().Length == 0) return true;
                return false;
            }
        }

    }
}
