/*
 * Drives a firmware update of a networked device over UDP from a WinForms form. The user picks a
 * local adapter, a target IPv4 address and a .fw file (or, in a hidden mode, a .hex file). Update
 * extracts helper tools from the password-protected Data.bin into C:\fwtemp, turns the firmware
 * into C:\fwtemp\firmware.hex and parses it into a datafile of hex data lines plus the layout in
 * hexfile. It then pins the target address to a fixed MAC in the ARP table through a generated
 * batch file, moving to the next host number on failure, and can first restart the adapter with
 * netsh. backgroundWorker1 runs the transfer one step per run (handshake, block erase, download of
 * 1024-byte chunks as uuencoded lines with byte sums, optional read-back verify), and
 * RunWorkerCompleted chains the steps by setting Job_Step and restarting the worker; timer1_Tick
 * copies the shared PBarValue and UpdateResult to the controls and resets the form through
 * InitialHandle, which also deletes C:\fwtemp.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;
using System.Threading;
using System.Net.NetworkInformation;
using System.Security.Principal;
using Ionic;

namespace Firmware_Update_Tool
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Firmware file that Update_BTN_Click sends. The constructor sets it to
        /// startup\firmware.fw, and the browse dialog replaces it only with an existing .fw file,
        /// or a .hex file while HEX_CKB is checked. Update clears it to "" when the file is
        /// missing, so later presses fail the same check until a new file is chosen.
        /// </summary>
        private String UpdateFileName = "";
        /// <summary>
        /// Dotted IPv4 target built from the four IP boxes at Update time. Set_ARP_Table may
        /// rewrite its last octet, UDP_INIT parses it for the socket endpoint, and InitialHandle
        /// clears it to "".
        /// </summary>
        private String destip = "";
        /// <summary>
        /// Upper bound on ARP attempts in Set_ARP_Table; errcnt counts toward it.
        /// </summary>
        private byte maxerrcnt = 20;
        /// <summary>
        /// Dotted address of the selected adapter, written as the interface argument of the arp -s
        /// line so the static entry is tied to that adapter.
        /// </summary>
        private String EthCardIPStr = "";
        private int lang = 1; //0: Chinese; 1: English, default setting: English
        /// <summary>
        /// 32 slots filled in the same order as the EthInterface_CB items, so a combo index selects
        /// the matching adapter; unused slots keep zeroed bytes and empty strings.
        /// </summary>
        IPAddressInfo[] EthCard;
        /// <summary>
        /// Written by the worker thread as steps advance and copied into Progress_PB by
        /// timer1_Tick; the worker never touches the bar itself.
        /// </summary>
        private int PBarValue = 0;
        /// <summary>
        /// Failed ARP attempts in the current update. While it is above zero, timer1_Tick mirrors
        /// g_ip4 into IP4_TB, and errcnt_LB shows the count; InitialHandle resets it.
        /// </summary>
        private byte errcnt = 0;

        /// <summary>
        /// Last-octet candidate that Set_ARP_Table computes after a failed ARP attempt.
        /// </summary>
        private byte g_ip4 = 0;
        /// <summary>
        /// Last octet of the selected adapter's own address, skipped when Set_ARP_Table picks a new
        /// candidate so a retry does not land on the adapter itself.
        /// </summary>
        private byte g_EthCardip4 = 0;

        /// <summary>
        /// Shared parse results, transfer layout and UDP socket: Analysis_firmwareHex fills sizes
        /// and addresses, UDP_INIT sets the socket and endpoints, and the worker reads all of them.
        /// </summary>
        STRUC_HEX hexfile;

        /// <summary>
        /// Stored in Job_Step as bytes; RunWorkerCompleted moves through them in this order and
        /// skips Verify when verification is off.
        /// </summary>
        enum UpdateSteps { Handshake, Erase, Download, Verify };
        /// <summary>
        /// Step the next DoWork run performs; it is set on the UI thread before each
        /// RunWorkerAsync.
        /// </summary>
        private byte Job_Step = 0;
        /// <summary>
        /// Outcome of the last DoWork step. Each step returns with it false at the first failed
        /// send or receive, and RunWorkerCompleted reads it to choose the next step.
        /// </summary>
        private bool JobRet = false;
        private int UDPTxDelay = 0;
        /// <summary>
        /// timer1_Tick polls this value. Any nonzero value triggers one reset of the form, and that
        /// reset puts it back to 0.
        /// </summary>
        private int UpdateResult = 0; //0: do nothing, 1: OK, -1: Fail

        /// <summary>
        /// 0 or 1, chosen by the flash address range in Analysis_firmwareHex; it is sent as the
        /// last argument of the P and E commands.
        /// </summary>
        private int BANK_SEL =0;     //BANK SELECTION

        /// <summary>
        /// Scratch holder for NIC.Name while GetEthInterface scans adapters; each entry keeps its
        /// own copy in EthCard.
        /// </summary>
        private String ConnectionName = "";

        /// <summary>
        /// Folder of the last accepted firmware file. The next browse dialog opens there, or in the
        /// startup folder while it is empty.
        /// </summary>
        private String LastBrowserPath = "";

        /// <summary>
        /// Result of the last UnPack_BTN_Click. Callers invoke that handler directly and check this
        /// flag, because an event handler cannot return a value.
        /// </summary>
        private bool UnPackOK = false;

        /// <summary>
        /// Filling the combo in GetEthInterface selects item 0, which fires
        /// EthInterface_CB_SelectedIndexChanged and fills the first three IP boxes before the form
        /// shows. The hex layout is fixed here: 16 data bytes per line and 64 lines per flash write
        /// give 1024-byte chunks, which matches the buffer in EncodeData; 65536 is the size counted
        /// for each block beyond the first group.
        /// </summary>
        public Form2()
        {
            InitializeComponent();
            GetEthInterface();
            AutoDropDownWidthComboBox();
            FilePath_TB.Text = Application.StartupPath + "\\firmware.fw";
            UpdateFileName = FilePath_TB.Text;
            // The hidden delay box is read only here, so a value typed into it later is not used.
            // Its preset "20" gives a 20 ms pause between commands.
            UDPTxDelay = Convert.ToInt16(UDPTXDELAY_TB.Text);
            // Holds one record's data bytes. Analysis_firmwareHex fills it from extended-address
            // records, which therefore must carry at most 16 bytes.
            hexfile.format.Data = new byte[16];
            hexfile.block8_Fsize = 65536;
            hexfile.perdatalen = 16;
            hexfile.perflashwriteline = 64;

            UpdateResult = 0;
        }

        /// <summary>
        /// Removes C:\fwtemp and the tools extracted there when the form closes.
        /// </summary>
        private void Form2_FormClosing(object sender, FormClosingEventArgs e)
        {
            Del_firmwareHex();
        }

        /// <summary>
        /// Lists each usable IPv4 address of physical adapters as "[ip] [connection] [description]"
        /// and stores the matching details in EthCard at the same index. An adapter counts only if
        /// its registry Connection key exists and its PnpInstanceID starts with "PCI" or "USB".
        /// Loopback, IPv6 and 169.254.x.x addresses are skipped, and an adapter with two IPv4
        /// addresses yields two items.
        /// </summary>
        private void GetEthInterface()
        {
            EthInterface_CB.Items.Clear();
            ConnectionName = "";

            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            // Every slot gets fresh zeroed buffers and empty strings, so a rescan cannot show data
            // left from an earlier scan.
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
            int idx = 0;

            foreach (NetworkInterface NIC in interfaces)
            {
                // Looks the adapter up by its Id under the network class key; an adapter without
                // this key is skipped.
                String regLocation = @"SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + NIC.Id + "\\Connection";
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(regLocation, false);
                if (rk == null)
                {
                    continue;
                }

                Object instanceID = rk.GetValue("PnpInstanceID", "");
                string pnpInstanceID = instanceID.ToString();
                int mediaSubType = Convert.ToInt32(rk.GetValue("MediaSubType", 0));

                // Length greater than 3 requires text after the prefix, so a bare "PCI" or "USB"
                // value does not qualify.
                if ((pnpInstanceID.Length > 3 && pnpInstanceID.Substring(0, 3) == "PCI") ||
                    (pnpInstanceID.Length > 3 && pnpInstanceID.Substring(0, 3) == "USB"))
                {
                    byte[] tmpMac = NIC.GetPhysicalAddress().GetAddressBytes();
                    string cardname = NIC.Description;
                    ConnectionName = NIC.Name;

                    foreach (IPAddressInformation addr in NIC.GetIPProperties().UnicastAddresses)
                    {
                        if (IPAddress.IsLoopback(addr.Address) || (addr.Address.AddressFamily == AddressFamily.InterNetworkV6))
                        {
                            continue;
                        }
                        //找到IPV4位置
                        byte[] ipbuf = addr.Address.GetAddressBytes();
                        //169.254.x.x 不用
                        if (ipbuf[0] == 169 && ipbuf[1] == 254)
                        {
                            continue;
                        }
                        // idx counts accepted addresses, not adapters, which keeps EthCard aligned
                        // with the combo items added just below.
                        Array.Copy(ipbuf, EthCard[idx].ipaddr, 4);
                        Array.Copy(tmpMac, EthCard[idx].macaddr, 6);
                        EthCard[idx].ConnectionName = ConnectionName;
                        EthCard[idx].cardname = cardname;
                        EthCard[idx].ipaddrStr = EthCard[idx].ipaddr[0].ToString() + "." + EthCard[idx].ipaddr[1].ToString() + "." + EthCard[idx].ipaddr[2].ToString() + "." + EthCard[idx].ipaddr[3].ToString();
                        EthCard[idx].macaddrStr = EthCard[idx].macaddr[0].ToString("X2") + "-" + EthCard[idx].macaddr[1].ToString("X2") + "-" + EthCard[idx].macaddr[2].ToString("X2") + "-" + EthCard[idx].macaddr[3].ToString("X2") + "-" + EthCard[idx].macaddr[4].ToString("X2") + "-" + EthCard[idx].macaddr[5].ToString("X2");

                        idx++;
                        String item = "[" + ipbuf[0].ToString() + "." + ipbuf[1].ToString() + "." + ipbuf[2].ToString() + "." + ipbuf[3].ToString() + "] [" + ConnectionName + "] [" + cardname + "]";
                        EthInterface_CB.Items.Add(item);
                        // Setting index 0 fires SelectedIndexChanged only for the first item, when
                        // the index moves from -1; later items leave the selection as it is.
                        EthInterface_CB.SelectedIndex = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Selects each item in turn to measure its text, firing SelectedIndexChanged each time,
        /// then returns to item 0, if there is one. The drop-down is never made narrower than the
        /// combo itself.
        /// </summary>
        private void AutoDropDownWidthComboBox()
        {
            int MaxLen = 0;
            Graphics g = this.CreateGraphics();
            for (int i = 0; i < EthInterface_CB.Items.Count; i++)
            {
                EthInterface_CB.SelectedIndex = i;
                SizeF fz = g.MeasureString(EthInterface_CB.Text, EthInterface_CB.Font);
                if (MaxLen < (int)fz.Width)
                {
                    MaxLen = (int)fz.Width;
                }
            }
            // The combo's own width is the baseline, and MaxLen widens the drop-down only when
            // some item measures wider. For example, a 360 px combo with a longest item of 410 px
            // gets a 410 px drop-down.
            EthInterface_CB.DropDownWidth = EthInterface_CB.Width;//这里是设置多余ComBox有A显示，表示使用这个ComBox的Width
            if (EthInterface_CB.DropDownWidth < MaxLen)
            {
                EthInterface_CB.DropDownWidth = MaxLen;
            }
            if (EthInterface_CB.Items.Count > 0)
            {
                EthInterface_CB.SelectedIndex = 0;
            }
        }

        private void EthInterface_CB_SelectedIndexChanged(object sender, EventArgs e)
        {
            IP1_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[0].ToString();
            IP2_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[1].ToString();
            IP3_TB.Text = EthCard[EthInterface_CB.SelectedIndex].ipaddr[2].ToString();
            g_EthCardip4 = EthCard[EthInterface_CB.SelectedIndex].ipaddr[3];
            EthCardIPStr = EthCard[EthInterface_CB.SelectedIndex].ipaddrStr;
        }       

        /// <summary>
        /// Lets through digits and control keys such as Backspace and swallows every other key, so
        /// typed text is digits only.
        /// </summary>
        private void IP1_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Rejects values above 255 by resetting the box to "0" and showing the range. KeyPress
        /// admits only digits and MaxLength is 3, so a typed value lies in 0 to 999 and only the
        /// upper bound can trip; "300", for example, becomes "0". Empty text passes so the box can
        /// be cleared while typing, and setting Text to "0" re-enters this handler, which then
        /// accepts it.
        /// </summary>
        private void IP1_TB_TextChanged(object sender, EventArgs e)
        {
            int lower = 0;
            int upper = 255;
            if (IP1_TB.Text != "")
            {
                if (int.Parse(IP1_TB.Text) < lower || int.Parse(IP1_TB.Text) > upper)
                {
                    IP1_TB.Text = lower.ToString();
                    MessageBox.Show("Range: " + lower.ToString() + "~" + upper.ToString());
                }
            }
        }

        /// <summary>
        /// Same digit filter as IP1_TB_KeyPress.
        /// </summary>
        private void IP2_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same 0 to 255 check as IP1_TB_TextChanged.
        /// </summary>
        private void IP2_TB_TextChanged(object sender, EventArgs e)
        {
            int lower = 0;
            int upper = 255;
            if (IP2_TB.Text != "")
            {
                if (int.Parse(IP2_TB.Text) < lower || int.Parse(IP2_TB.Text) > upper)
                {
                    IP2_TB.Text = lower.ToString();
                    MessageBox.Show("Range: " + lower.ToString() + "~" + upper.ToString());
                }
            }
        }

        /// <summary>
        /// Same digit filter as IP1_TB_KeyPress.
        /// </summary>
        private void IP3_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same 0 to 255 check as IP1_TB_TextChanged.
        /// </summary>
        private void IP3_TB_TextChanged(object sender, EventArgs e)
        {
            int lower = 0;
            int upper = 255;
            if (IP3_TB.Text != "")
            {
                if (int.Parse(IP3_TB.Text) < lower || int.Parse(IP3_TB.Text) > upper)
                {
                    IP3_TB.Text = lower.ToString();
                    MessageBox.Show("Range: " + lower.ToString() + "~" + upper.ToString());
                }
            }
        }

        /// <summary>
        /// Same digit filter as IP1_TB_KeyPress.
        /// </summary>
        private void IP4_TB_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (Char.IsDigit(e.KeyChar) || Char.IsControl(e.KeyChar))
            {
                e.Handled = false;
            }
            else
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Same 0 to 255 check as IP1_TB_TextChanged.
        /// </summary>
        private void IP4_TB_TextChanged(object sender, EventArgs e)
        {
            int lower = 0;
            int upper = 255;
            if (IP4_TB.Text != "")
            {
                if (int.Parse(IP4_TB.Text) < lower || int.Parse(IP4_TB.Text) > upper)
                {
                    IP4_TB.Text = lower.ToString();
                    MessageBox.Show("Range: " + lower.ToString() + "~" + upper.ToString());
                }
            }
        }

        private void Browser_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            // Hex files are offered only while HEX_CKB is checked; otherwise only .fw files are
            // listed.
            if (HEX_CKB.Checked)
            {
                openFileDialog1.Filter = "HEX File(*.hex)|*.hex|Firmware File(*.fw)|*.fw";
            }
            else
            {
                openFileDialog1.Filter = "Firmware File(*.fw)|*.fw";
            }

            if (LastBrowserPath == "" || LastBrowserPath == null)
            {
                openFileDialog1.InitialDirectory = Application.StartupPath;
            }
            else
            {
                openFileDialog1.InitialDirectory = LastBrowserPath;
            }

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                String[] index = openFileDialog1.FileName.Split('\\');
                // A name containing "ed" is tested first, so it wins even over a .fw file. Such a
                // file is not taken as firmware; instead the hidden tool buttons, checkboxes,
                // delay box and error counter become visible. Contains is case-sensitive, so "ED"
                // does not match.
                if (index[index.Length - 1].Contains("ed"))
                {
                    Compress_BTN.Visible = true;
                    UnCompress_BTN.Visible = true;
                    UnPack_BTN.Visible = true;
                    Pack_BTN.Visible = true;
                    UDPTXDELAY_TB.Visible = true;
                    errcnt_LB.Visible = true;
                    VERIFY_CKB.Visible = true;
                    HEX_CKB.Visible = true;
                    VERIFY_CKB_LB.Visible = true;
                    HEX_CKB_LB.Visible = true;
                }
                else if (index[index.Length - 1].Contains(".fw")) //have .fw
                {
                    // Contains matches ".fw" anywhere in the name. The dialog's CheckFileExists is
                    // false, so existence is checked here before the path is accepted.
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        UpdateFileName = openFileDialog1.FileName;
                        FilePath_TB.Text = openFileDialog1.FileName;
                        LastBrowserPath = Path.GetDirectoryName(openFileDialog1.FileName);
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
                else if (HEX_CKB.Checked && index[index.Length - 1].Contains(".hex"))
                {
                    // A .hex file is taken only while HEX_CKB is checked, and that box stays
                    // hidden until the "ed" case above. With the box unchecked, a .hex name falls
                    // through and nothing changes.
                    if (File.Exists(openFileDialog1.FileName))
                    {
                        UpdateFileName = openFileDialog1.FileName;
                        FilePath_TB.Text = openFileDialog1.FileName;
                        LastBrowserPath = Path.GetDirectoryName(openFileDialog1.FileName);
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
        /// Runs irazl.exe in mode 1 on a chosen .hex or .bin file. The tool is first extracted from
        /// Data.bin into C:\fwtemp, and InitialHandle deletes that folder again afterwards, so
        /// nothing in C:\fwtemp outlasts the call. The arguments give only the input path.
        /// </summary>
        private void Compress_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "hex file|*.hex|bin file|*.bin";
            openFileDialog1.InitialDirectory = Application.StartupPath;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(openFileDialog1.FileName))
                {
                    UnPack_BTN_Click(null, null);
                    if (UnPackOK)
                    {
                        // Call_Izari shows "Compress OK" itself on success; a failure shows
                        // nothing.
                        Call_Izari(1, openFileDialog1.FileName);
                    }
                    InitialHandle();
                }
            }
        }

        /// <summary>
        /// Same flow as Compress_BTN_Click, but with mode 3 on a chosen .fw file; success shows
        /// "UnCompress OK".
        /// </summary>
        private void UnCompress_BTN_Click(object sender, EventArgs e)
        {
            openFileDialog1.FileName = "";
            openFileDialog1.Filter = "fw file|*.fw";
            openFileDialog1.InitialDirectory = Application.StartupPath;

            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                if (File.Exists(openFileDialog1.FileName))
                {
                    UnPack_BTN_Click(null, null);
                    if (UnPackOK)
                    {
                        Call_Izari(3, openFileDialog1.FileName);
                    }
                    InitialHandle();
                }
            }
        }

        /// <summary>
        /// Builds Data.bin from the four helper files, with the same password that UnPack_BTN_Click
        /// sets on each entry. Their presence is checked under Application.StartupPath, but AddFile
        /// and Save use relative names resolved against the process's current directory, so the two
        /// must be the same folder. A missing file stops the packing with a "File doesn't exist"
        /// message.
        /// </summary>
        private void Pack_BTN_Click(object sender, EventArgs e)
        {
            //確認檔案是否存在
            String SoruceFileFolder = Application.StartupPath;
            String[] filelist = { @SoruceFileFolder + "\\msvcr100.dll", @SoruceFileFolder + "\\msvcp100.dll", @SoruceFileFolder + "\\irazl.exe", @SoruceFileFolder + "\\ip.bat-shortcut.lnk" };
            for (int i = 0; i < filelist.Length; i++)
            {
                if (!File.Exists(filelist[i]))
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
            }

            String DstFileName = "Data.bin";
            using (Ionic.Zip.ZipFile zip = new Ionic.Zip.ZipFile())
            {
                zip.Password = "ZIP_PASSWORD_PLACEHOLDER";
                zip.AddFile("irazl.exe");
                zip.AddFile("msvcp100.dll");
                zip.AddFile("msvcr100.dll");
                zip.AddFile("ip.bat-shortcut.lnk");
                zip.Save(DstFileName);
            }
        }

        /// <summary>
        /// Extracts Data.bin from the current directory into C:\fwtemp, overwriting existing files.
        /// Errors are shown and clear UnPackOK, which callers check before they run the tools.
        /// </summary>
        private void UnPack_BTN_Click(object sender, EventArgs e)
        {
            try
            {
                String SoruceFileName = "Data.bin";
                // Data.bin is a relative name, so it is looked up in the current directory, not
                // necessarily the startup folder.
                using (Ionic.Zip.ZipFile zip = Ionic.Zip.ZipFile.Read(SoruceFileName))
                {
                    String DstFileFolder = @"c:\fwtemp";
                    foreach (Ionic.Zip.ZipEntry e1 in zip)
                    {
                        e1.Password = "ZIP_PASSWORD_PLACEHOLDER";
                        e1.Extract(DstFileFolder, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }
                UnPackOK = true;
            }
            catch (Exception ee)
            {
                UnPackOK = false;
                MessageBox.Show("Ionic.Zip Error!!", "Error Messages", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            //解完壓
        }

        /// <summary>
        /// Runs the whole preparation on the UI thread, then hands the transfer to the worker. The
        /// order is: reset state, clear and recreate C:\fwtemp, check the firmware file, extract
        /// the tools, produce C:\fwtemp\firmware.hex, parse it, build destip, optionally restart
        /// the adapter, pin destip in the ARP table, and start the worker. Each failure path resets
        /// the form through InitialHandle, directly or inside the called method, then returns.
        /// After StartUpdate the controls stay disabled until timer1_Tick sees UpdateResult change.
        /// </summary>
        private void Update_BTN_Click(object sender, EventArgs e)
        {
            bool CallOK = true;
            InitialHandle();
            if (lang == 0)
            {
                Progress_LB.Text = "開始更新";
            }
            else
            {
                Progress_LB.Text = "Starting...";
            }

            this.Cursor = Cursors.WaitCursor;
            Field_Enable(false);
            // InitialHandle has just removed the folder, so usually the else branch runs. Either
            // way the folder ends up empty, so no file from an earlier run can be taken for this
            // run's output.
            if (Directory.Exists(@"C:\fwtemp"))
            {
                Directory.Delete(@"C:\fwtemp", true);
                Directory.CreateDirectory(@"C:\fwtemp");
            }
            else
            {
                Directory.CreateDirectory(@"C:\fwtemp");
            }
            if (!File.Exists(UpdateFileName))
            {
                InitialHandle();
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

            UnPack_BTN_Click(null, null);
            if (!UnPackOK)
            {
                InitialHandle();
                return;
            }

            if (HEX_CKB.Checked)
            {
                // In HEX mode the chosen file is copied unchanged to the fixed name that
                // Analysis_firmwareHex reads.
                String TempFile = Path.Combine(@"C:\fwtemp", "firmware.hex");
                File.Copy(UpdateFileName, TempFile, true);
                CallOK = true;
            }
            else
            {
                // In .fw mode, irazl.exe mode 2 must leave C:\fwtemp\firmware.hex behind; success
                // is judged only from "UnCompressOK" in its output.
                CallOK = Call_Izari(2, UpdateFileName);
                if (!CallOK)
                {
                    InitialHandle();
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
            // Fills hexfile and writes C:\fwtemp\datafile, which StartUpdate and the worker use
            // later.
            Analysis_firmwareHex();

            destip = IP1_TB.Text + "." + IP2_TB.Text + "." + IP3_TB.Text + "." + IP4_TB.Text;
            //add to ARP table
            if (ReInitETH_CKB.Checked)
            {
                // RestartNICard and Set_ARP_Table both reset the form themselves on failure, so a
                // plain return is enough here.
                if (!RestartNICard())
                {
                    return;
                }
            }
            if (!Set_ARP_Table())
            {
                return;
            }
            StartUpdate();
        }

        /// <summary>
        /// Tries up to maxerrcnt times to pin destip in the ARP table. After each failure the table
        /// is cleared and destip is pointed at IP4_TB + 1, skipping the adapter's own last octet,
        /// and IP4_TB shows it, so the next try moves on again. Byte arithmetic wraps 255 to 0.
        /// Returns false when every try failed; the form is then reset.
        /// </summary>
        private bool Set_ARP_Table()
        {
            bool CallOK = true;
            //add to ARP table
            while (errcnt < maxerrcnt)
            {
                CallOK = Add_IP_ToARPTable(1);
                if (CallOK)
                {
                    break;
                }
                else
                {
                    // Empties the cache, so the next try starts without the entry from the failed
                    // one.
                    Del_ARPTable();
                    g_ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                    // For example, with IP4_TB at "1" and the adapter's last octet at 2, the
                    // candidate 2 equals the adapter, so 3 is used instead. The box then shows 3,
                    // and the next failure tries 4.
                    if (g_ip4 == g_EthCardip4)
                    {
                        g_ip4 = (byte)(g_ip4 + 1);
                    }
                    destip = IP1_TB.Text + "." + IP2_TB.Text + "." + IP3_TB.Text + "." + g_ip4.ToString();
                    IP4_TB.Text = g_ip4.ToString();
                    errcnt = (byte)(errcnt + 1);
                }
            }

            if (errcnt >= maxerrcnt)
            {
                InitialHandle();
                if (lang == 0)
                {
                    MessageBox.Show("新增IP至ARP table失敗!!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show("Add to ARP table Error !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // After the last failed try, IP4_TB is raised once more, so the next Update press
                // starts one past the last address tried.
                byte RealIP4 = Convert.ToByte(IP4_TB.Text);
                ++RealIP4;
                IP4_TB.Text = RealIP4.ToString();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only on versions where GetOS returns 1: the adapter is disabled and re-enabled through
        /// netsh. If that fails, the form is reset and false is returned; otherwise a 5 s sleep
        /// follows, which blocks the UI thread.
        /// </summary>
        private bool RestartNICard()
        {
            if (GetOS() == 1)//vista
            {
                // Uses the connection name stored with the selected entry, which is the name
                // netsh's name= argument takes.
                bool disabled = ChangeNetworkConnectionStatus(false, EthCard[EthInterface_CB.SelectedIndex].ConnectionName);
                if (disabled)
                {
                    bool enabled = ChangeNetworkConnectionStatus(true, EthCard[EthInterface_CB.SelectedIndex].ConnectionName);
                    if (!enabled)
                    {
                        InitialHandle();
                        if (lang == 0)
                        {
                            MessageBox.Show("網卡啟用失敗1 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        else
                        {
                            MessageBox.Show("NIC Error 1 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        return false;
                    }
                }
                else
                {
                    InitialHandle();
                    if (lang == 0)
                    {
                        MessageBox.Show("網卡啟用失敗2 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    else
                    {
                        MessageBox.Show("NIC Error 2 !!", "Firmware Update", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    return false;
                }
                //delay 5000
                Thread.Sleep(5000);
            }
            return true;
        }

        /// <summary>
        /// Parses C:\fwtemp\firmware.hex as Intel HEX records. Each data record (type 0) adds its
        /// byte count to datasize and writes its data characters, one record per line without the
        /// checksum, to C:\fwtemp\datafile; an extended linear address record (type 4) supplies the
        /// upper 16 address bits; other types are ignored. Reading stops at the end of the file or
        /// the first empty line. The totals then give the number of 16-byte lines, the number of
        /// 1024-byte writes, the line and flash address where the last chunk begins, and the bank
        /// and erase block count.
        /// </summary>
        private void Analysis_firmwareHex()
        {
            string hexfile_path = @"C:\fwtemp\firmware.hex";
            string datafile = @"C:\fwtemp\datafile";
            FileStream fs = new FileStream(datafile, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            StreamReader objReader_1;
            objReader_1 = new StreamReader(hexfile_path);

            // Every total is zeroed, so a second update does not inherit figures from the first.
            hexfile.firstdataline = 0;
            hexfile.totaldataline = 0;
            hexfile.blocks = 0;
            hexfile.flash_addr_high = 0;
            hexfile.flash_addr_low = 0;
            hexfile.datasize = 0;
            hexfile.writecount = 0;

            string sLine;
            sLine = objReader_1.ReadLine();
            while (!string.IsNullOrEmpty(sLine))
            {
                // Record layout: ':' followed by the length in characters 1 and 2, the address in
                // characters 3 to 6, the type in characters 7 and 8, and data from character 9. A
                // length of "10", for example, means 16 bytes, which is 32 data characters.
                hexfile.format.len = Convert.ToByte((sLine.Substring(1, 2)), 16);
                hexfile.format.record_type = Convert.ToByte((sLine.Substring(7, 2)), 16);

                if (hexfile.format.record_type == 0)
                {
                    hexfile.datasize += hexfile.format.len;
                    // addr is overwritten by each data record, so after the loop it holds the
                    // address of the last record, which anchors flash_addr_low below.
                    hexfile.format.addr = Convert.ToUInt16((sLine.Substring(3, 4)), 16);
                    sw.Write(sLine.Substring(9, hexfile.format.len * 2) + "\r\n");
                }
                else if (hexfile.format.record_type == 4)
                {
                    for (int i = 0; i < hexfile.format.len; i++)
                    {
                        hexfile.format.Data[i] = Convert.ToByte(sLine.Substring(9 + (i * 2), 2), 16);
                    }
                    // Data[0] is the high byte: data bytes 1A 00, for example, give 0x1A00, the
                    // top half of a 0x1A00xxxx address. If there are several type-4 records, the
                    // last one wins.
                    hexfile.flash_addr_high = (ushort)((hexfile.format.Data[0] << 8) & 0xff00 | (hexfile.format.Data[1]) & 0xff);
                }
                sLine = objReader_1.ReadLine();
            }

            objReader_1.Close();
            sw.Flush();
            sw.Close();
            // Ceiling division: 70000 bytes give 4375 lines, and 70008 bytes give 4376.
            if ((hexfile.datasize % hexfile.perdatalen) > 0)
            {
                hexfile.totaldataline = (hexfile.datasize / hexfile.perdatalen) + 1;
            }
            else
            {
                hexfile.totaldataline = hexfile.datasize / hexfile.perdatalen;
            }

            // writecount is the number of 1024-byte chunks, rounded up, and firstdataline here
            // holds the zero-based index of the last chunk. For example, 4375 lines are 68 full
            // chunks plus 23 lines, giving writecount 69 and index 68; 128 lines give writecount 2
            // and index 1.
            if ((hexfile.totaldataline % hexfile.perflashwriteline) > 0)
            {
                hexfile.firstdataline = hexfile.totaldataline / hexfile.perflashwriteline;
                hexfile.writecount = (hexfile.totaldataline / hexfile.perflashwriteline) + 1;
            }
            else
            {
                hexfile.firstdataline = (hexfile.totaldataline / hexfile.perflashwriteline) - 1;
                hexfile.writecount = hexfile.totaldataline / hexfile.perflashwriteline;
            }
            hexfile.firstdataline = (hexfile.firstdataline * hexfile.perflashwriteline)+1;

            // Steps back from the last record's address by the number of lines between that record
            // and the chunk start, at 16 bytes each, which holds when records are contiguous
            // 16-byte lines. For example, 4375 − 4353 = 22 lines gives addr − 352. Combined with
            // the high half, this yields flash_addr, the address of the last chunk, where Download
            // starts.
            hexfile.flash_addr_low = (ushort)(hexfile.format.addr - ((hexfile.totaldataline - hexfile.firstdataline) * hexfile.perdatalen));
            hexfile.flash_addr = (UInt32)(((hexfile.flash_addr_high << 16) & 0xffff0000) | (hexfile.flash_addr_low & 0xffff));

            // An address in neither range leaves blocks at 0 and keeps BANK_SEL, baseblock and
            // base_flash_addr as they were, so Erase then sends no commands.
            if ((hexfile.flash_addr >= 0x1A000000) && (hexfile.flash_addr <= 0x1AFFFFFF))   //Bank0
            {
                BANK_SEL = 0;
                hexfile.baseblock = 2;
                hexfile.base_flash_addr = 0x1A004000;
                hexfile.block2_7Totalsize = 0xC000;
                // For bank 0, the first 0xC000 bytes take 6 blocks starting at block 2; each
                // further 64 KB adds one block. Example: 70000 bytes → (70000 − 49152) = 20848,
                // which rounds up to 1, so blocks = 7.
                if (((hexfile.datasize - hexfile.block2_7Totalsize) % hexfile.block8_Fsize) > 0)
                {
                    hexfile.blocks = (byte)(((hexfile.datasize - hexfile.block2_7Totalsize) / hexfile.block8_Fsize) + 1 + 6);
                }
                else
                {
                    hexfile.blocks = (byte)(((hexfile.datasize - hexfile.block2_7Totalsize) / hexfile.block8_Fsize) + 0 + 6);
                }
            }
            else if ((hexfile.flash_addr >= 0x1B000000) && (hexfile.flash_addr <= 0x1BFFFFFF))  //Bank1
            {
                BANK_SEL = 1;
                hexfile.baseblock = 0;
                hexfile.base_flash_addr = 0x1B000000;
                hexfile.block2_7Totalsize = 0x10000;
                // For bank 1, the first 0x10000 bytes take 8 blocks starting at block 0; each
                // further 64 KB adds one block.
                if (((hexfile.datasize - hexfile.block2_7Totalsize) % hexfile.block8_Fsize) > 0)
                {
                    hexfile.blocks = (byte)(((hexfile.datasize - hexfile.block2_7Totalsize) / hexfile.block8_Fsize) + 1 + 8);
                }
                else
                {
                    hexfile.blocks = (byte)(((hexfile.datasize - hexfile.block2_7Totalsize) / hexfile.block8_Fsize) + 0 + 8);
                }
            }
        }

        /// <summary>
        /// Runs C:\fwtemp\irazl.exe with the arguments type and quoted filename, for example 2
        /// "D:\fw\firmware.fw", without a window, and judges success only by text on its standard
        /// output. Mode 1 needs "CompressOK", and modes 2 and 3 need "UnCompressOK"; modes 1 and 3
        /// also show a success box. Any other type returns false. The tool must already be
        /// extracted, since Process.Start throws when the file is missing.
        /// </summary>
        private bool Call_Izari(int type, String filename)
        {
            String irazl_path = @"C:\fwtemp\irazl.exe";
            bool ret = false;

            string outPut = "";

            Process process = new Process();
            process.StartInfo.FileName = irazl_path;
            process.StartInfo.Arguments = type.ToString() + " \"" + filename + "\"";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            // Output is read to the end before WaitForExit, so a full output pipe cannot stall the
            // tool while this method waits.
            outPut += process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            process.Close();

            if (type == 1 && outPut.Contains("CompressOK"))
            {
                ret = true;
                MessageBox.Show("Compress OK", "", MessageBoxButtons.OK, MessageBoxIcon.None);
            }

            if (type == 2 && outPut.Contains("UnCompressOK"))
            {
                ret = true;
            }

            if (type == 3 && outPut.Contains("UnCompressOK"))
            {
                ret = true;
                MessageBox.Show("UnCompress OK", "", MessageBoxButtons.OK, MessageBoxIcon.None);
            }
            return ret;
        }

        /// <summary>
        /// Deletes C:\fwtemp with everything in it. If that throws, for instance because a file is
        /// still in use, it waits 2 s and deletes only the five listed files; other files and the
        /// folder itself then remain.
        /// </summary>
        private void Del_firmwareHex()
        {
            String FolderName = "C:\\fwtemp";
            if (Directory.Exists(FolderName))
            {
                try
                {
                    Directory.Delete(FolderName, true);
                }
                catch (System.Exception)
                {
                    Thread.Sleep(2000);
                    String[] filelist = { @"C:\fwtemp\firmware.hex", @"C:\fwtemp\irazl.exe", @"C:\fwtemp\datafile", @"C:\fwtemp\iperr.txt", @"C:\fwtemp\ip.bat" };
                    for (int i = 0; i < filelist.Length; i++)
                    {
                        if (File.Exists(filelist[i]))
                        {
                            File.Delete(filelist[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the form to idle: it clears the counters and the result, re-enables the inputs,
        /// deletes C:\fwtemp and clears destip. Because it removes the extracted tools and the
        /// datafile, it must not run while an update step still needs them. Update_BTN_Click calls
        /// it before rebuilding the folder, and timer1_Tick calls it only once UpdateResult is set.
        /// </summary>
        private void InitialHandle()
        {
            errcnt = 0;
            g_ip4 = 0;
            PBarValue = 0;
            UpdateResult = 0;
                     
            Field_Enable(true);
            Del_firmwareHex();
            destip = "";
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Toggles only the visible inputs; the hidden tool buttons, checkboxes and delay box keep
        /// their state during an update.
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
        /// Pings destip twice with a 1000 ms wait through cmd and returns true only if the output
        /// contains "TTL", which appears on ping reply lines. A destip that is not IPv4 returns
        /// false without running anything.
        /// </summary>
        private bool Check_IP_BeUsed()
        {
            bool ret = true;
            String Resp = "";

            IPAddress checkIP;
            if (!IPAddress.TryParse(destip, out checkIP) || checkIP.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }

            Process process = new Process();
            process.StartInfo.FileName = "cmd.exe";
            process.StartInfo.Arguments = "/c ping -n 2 -w 1000 " + destip;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.StandardInput.AutoFlush = true;
            Resp += process.StandardOutput.ReadToEnd();
            if (!Resp.Contains("TTL"))
            {
                ret = false;
            }
            process.WaitForExit();
            process.Close();

            return ret;
        }

        private bool Add_IP_ToARPTable(int step)
        {
            IPAddress checkIP;
            if (!IPAddress.TryParse(destip, out checkIP) || checkIP.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }

            if (File.Exists(@"C:\fwtemp\iperr.txt"))
            {
                File.Delete(@"C:\fwtemp\iperr.txt");
            }

            String bat_path = @"C:\fwtemp\ip.bat";
            FileStream fs = new FileStream(bat_path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("cls");
            sw.WriteLine("@echo on");
            sw.WriteLine("arp -d");
            sw.WriteLine("arp -s " + destip + " 0c-1d-12-e0-1f-10 " + EthCardIPStr);
            sw.WriteLine("arp -a " + destip);
            sw.WriteLine("arp -a | find \"" + destip + "\"");
            sw.WriteLine("if errorlevel 1 echo.empty > C:\\fwtemp\\iperr.txt");
            sw.Close();

            bool ret = true;

            Process process = new Process();
            process.StartInfo.FileName = @"C:\Windows\System32\cmd.exe";
            process.StartInfo.Arguments = "/c C:\\fwtemp\\ip.bat-shortcut.lnk";
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();
            process.Close();

            if (File.Exists(@"C:\fwtemp\iperr.txt"))
            {
                ret = false;
            }
            else
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Writes C:\fwtemp\delarp.bat, which empties the ARP cache with both arp -d and netsh,
        /// then runs it and waits for it to end. C:\fwtemp must exist; Update_BTN_Click creates it
        /// before Set_ARP_Table calls this method.
        /// </summary>
        private void Del_ARPTable()
        {
            String bat_path = @"C:\fwtemp\delarp.bat";
            FileStream fs = new FileStream(bat_path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine("cls");
            sw.WriteLine("@echo on");
            sw.WriteLine("arp -d");
            sw.WriteLine("netsh interface ip delete arpcache");
            sw.Close();

            Process process = new Process();
            process.StartInfo.FileName = bat_path;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.CreateNoWindow = true;
            process.Start();
            process.WaitForExit();
            process.Close();
        }

        /// <summary>
        /// Returns 1 only for OS versions 6.0, 6.1 and 6.2, and 0 for everything else, including
        /// 5.x and any later version number. A result of 1 enables the adapter restart in
        /// RestartNICard and the IP4 bump in timer1_Tick.
        /// </summary>
        private int GetOS()
        {
            OperatingSystem osInfo = Environment.OSVersion;
            Version Os_Ver = osInfo.Version;
            if (Os_Ver.Major == 5 && Os_Ver.Minor == 0)  //win2000
            {
                return 0;
            }
            else if (Os_Ver.Major == 5 && Os_Ver.Minor == 1)//win-xp
            {
                return 0;
            }
            else if (Os_Ver.Major == 5 && Os_Ver.Minor == 2)//win-2003
            {
                return 0;
            }
            else if (Os_Ver.Major == 6 && Os_Ver.Minor == 0)//win-vista
            {
                return 1;
            }
            else if (Os_Ver.Major == 6 && Os_Ver.Minor == 1)//win7
            {
                return 1;
            }
            else if (Os_Ver.Major == 6 && Os_Ver.Minor == 2)//win8
            {
                return 1;
            }
            return 0;//other
        }

        /// <summary>
        /// Describes the operating system, not the running process, so a 32-bit process on 64-bit
        /// Windows still gets "64bit".
        /// </summary>
        private static string GetBit()
        {
            if (Environment.Is64BitOperatingSystem)
            {
                return "64bit";
            }
            return "32bit";
        }

        // Changes the network connection status for the given connection name.
        private bool ChangeNetworkConnectionStatus(bool enable, String networkConnectionName)
        {
            using (Process process = new Process())
            {
                // For example, name "Ethernet" with enable false runs: netsh interface set
                // interface name="Ethernet" admin=DISABLED.
                const String enableDisableCommandFormat = @"interface set interface name=""{0}"" admin={1}";
                process.EnableRaisingEvents = false;
                process.StartInfo.Arguments = String.Format(enableDisableCommandFormat, networkConnectionName, enable ? "ENABLED" : "DISABLED");
                process.StartInfo.FileName = "netsh.exe";
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.ErrorDialog = false;
                process.StartInfo.RedirectStandardError = false;
                process.StartInfo.RedirectStandardInput = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.UseShellExecute = false;
                process.Start();
                String processOutput = process.StandardOutput.ReadToEnd();
                // Empty output counts as success, so any text netsh prints, such as an error
                // message, makes this return false. ReadToEnd returns once netsh closes its
                // output.
                if (processOutput.Trim().Length == 0)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Runs on the UI thread at the designer's default interval of 100 ms, so values written by
        /// the worker reach the controls here. PBarValue must stay within the Maximum that
        /// StartUpdate sets. While ARP retries have happened, IP4_TB follows g_ip4.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            Progress_PB.Value = PBarValue;
            if (errcnt > 0)
            {
                IP4_TB.Text = g_ip4.ToString();
            }
            errcnt_LB.Text = errcnt.ToString();
            // A finished update, good or bad, is handled once, because InitialHandle resets
            // UpdateResult to 0. On versions 6.0 to 6.2, IP4_TB is first raised by one, for
            // example 5 to 6, so the next update uses a new address; byte arithmetic wraps 255 to
            // 0.
            if (UpdateResult == 1 || UpdateResult == -1)
            {
                if (GetOS() == 1)//vista
                {
                    g_ip4 = (byte)(Convert.ToByte(IP4_TB.Text) + 1);
                    IP4_TB.Text = g_ip4.ToString();
                }
                InitialHandle();
            }
        }

        /// <summary>
        /// Sets the bar maximum to the number of ticks the worker will add: one per erased block,
        /// one per chunk, and, with verify on, two more per chunk for the 512-byte reads. For
        /// example, 7 blocks and 69 chunks give 76, or 214 with verify. Enable_Verify is captured
        /// here, so toggling the checkbox during an update changes nothing. The socket then opens
        /// and Handshake starts; the later steps chain from RunWorkerCompleted.
        /// </summary>
        private void StartUpdate()
        {
            hexfile.Enable_Verify = VERIFY_CKB.Checked;
            if (hexfile.Enable_Verify)
            {
                Progress_PB.Maximum = hexfile.blocks + (int)hexfile.writecount + (int)hexfile.writecount * 2;
            }
            else
            {
                Progress_PB.Maximum = hexfile.blocks + (int)hexfile.writecount;
            }
            PBarValue = 0;
            UDP_INIT();
            Job_Step = (byte)UpdateSteps.Handshake;
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Replaces any earlier socket with a fresh UDP socket aimed at port 41825 on destip.
        /// Sending an empty datagram binds the socket to a local port, so LocalEndPoint is set and
        /// ReceiveFrom can be used; uEndP starts as that endpoint, and each ReceiveFrom overwrites
        /// it with the sender. Receives block for at most 10 s. On any error only a message box is
        /// shown, and StartUpdate still starts the worker.
        /// </summary>
        private void UDP_INIT()
        {
            try
            {
                if (hexfile.udpclient != null)
                {
                    if (hexfile.udpclient.Connected)
                    {
                        hexfile.udpclient.Shutdown(SocketShutdown.Both);
                    }
                    hexfile.udpclient.Close();
                }

                hexfile.remoteIP = new IPEndPoint(IPAddress.Parse(destip), 41825);
                hexfile.udpclient = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
                byte[] buf = Encoding.Default.GetBytes("");
                hexfile.udpclient.SendTo(buf, hexfile.remoteIP);
                hexfile.uEndP = hexfile.udpclient.LocalEndPoint;
                hexfile.udpclient.ReceiveTimeout = 10000;
            }
            catch (System.Exception xc)
            {
                MessageBox.Show("Bind() Error -1 !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends the text in the system default encoding as one datagram. An empty string sends 0
        /// bytes and so reports failure; errors show a message box and return false.
        /// </summary>
        private bool Send_Command(String cmdstr)
        {
            int len = 0;
            try
            {
                byte[] buf = Encoding.Default.GetBytes(cmdstr);
                len = hexfile.udpclient.SendTo(buf, hexfile.remoteIP);
                if (len == 0)
                {
                    return false;
                }
                return true;
            }
            catch (Exception XC1)
            {
                MessageBox.Show("Send_Command Error -1 !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Like the string overload, but it also fails when fewer bytes are sent than the buffer
        /// holds.
        /// </summary>
        private bool Send_Command(byte[] cmdbuf)
        {
            int len = 0;
            try
            {
                len = hexfile.udpclient.SendTo(cmdbuf, hexfile.remoteIP);
                if (len == 0 || len != cmdbuf.Length)
                {
                    return false;                    
                }
                return true;
            }
            catch (Exception XC1)
            {
                MessageBox.Show("Send_Command Error -2 !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Sends cmdbuf from index for length bytes as one datagram, copied into its own buffer so
        /// the datagram is exactly that size. For example, the last line of a half is at index 11 ×
        /// 63 = 693 with length 27.
        /// </summary>
        private bool Send_Command(byte[] cmdbuf, int index, int length)
        {
            int len = 0;
            byte[] tmpbuf = new byte[length];
            try
            {
                Array.Copy(cmdbuf, index, tmpbuf, 0, length);
                len = hexfile.udpclient.SendTo(tmpbuf, hexfile.remoteIP);
                if (len == 0 || len != length)
                {
                    return false;                    
                }
                return true;
            }
            catch (Exception XC1)
            {
                MessageBox.Show("Send_Command Error -3 !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns 1 when a datagram whose UTF-8 text contains response, ignoring case, arrives
        /// before timeout ms have passed, and 0 otherwise. Datagrams that do not match are read and
        /// dropped, and receive errors, including the socket timeout, are swallowed so the loop
        /// keeps waiting. The deadline is checked only between receives, and one ReceiveFrom can
        /// block for the socket's 10 s ReceiveTimeout, so a silent peer makes this return 0 after
        /// about 10 s rather than after timeout ms.
        /// </summary>
        private int udp_recv(String response, int timeout)
        {
            byte[] buf = new byte[1500];
            int keyTickCount = Environment.TickCount;
            int len = 0;
            int ret = 0;
            string responderData = "";

            while (true)
            {
                if (Environment.TickCount > (keyTickCount + timeout))
                {
                    break;
                }

                try
                {
                    len = hexfile.udpclient.ReceiveFrom(buf, ref hexfile.uEndP);
                    if (len > 0)
                    {
                        responderData = Encoding.UTF8.GetString(buf, 0, len);
                        if (responderData.IndexOf(response, StringComparison.InvariantCultureIgnoreCase) != -1)
                        {
                            ret = 1;
                            break;
                        }
                    }
                }
                catch (Exception XC1)
                {

                }
            }
            return ret;
        }

        /// <summary>
        /// Copies the first non-empty datagram into buf and its size into length, then returns 1;
        /// after the timeout it returns 0 and leaves both unchanged. buf must be large enough: a
        /// longer datagram makes Array.Copy throw, the catch swallows it and waiting goes on, so
        /// that datagram is lost. The same deadline timing as in the string overload applies.
        /// </summary>
        private int udp_recv(ref byte[] buf, ref int length, int timeout)
        {
            byte[] buf1 = new byte[1500];
            int keyTickCount = Environment.TickCount;
            int len = 0;
            int ret = 0;

            while (true)
            {
                if (Environment.TickCount > (keyTickCount + timeout))
                {
                    break;
                }

                try
                {
                    len = hexfile.udpclient.ReceiveFrom(buf1, ref hexfile.uEndP);
                    if (len > 0)
                    {                        
                        Array.Copy(buf1, 0, buf, 0, len);
                        length = len;
                        ret = 1;
                        break;
                    }
                }
                catch (Exception XC1)
                {

                }
            }
            return ret;
        }


        /// <summary>
        /// Turns a 0 from udp_recv into false plus an error box; during an update this runs on the
        /// worker thread.
        /// </summary>
        private bool Recv_Command(String response, int timeout)
        {
            bool ret = true;
            if (udp_recv(response, timeout) == 0)
            {
                ret = false;
                MessageBox.Show("Recv_Command Error !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ret;
        }

        /// <summary>
        /// Same as the string overload, for raw datagrams.
        /// </summary>
        private bool Recv_Command(ref byte[] indatabuf, ref int length, int timeout)
        {
            bool ret = true;
            if (udp_recv(ref indatabuf, ref length, timeout) == 0)
            {
                ret = false;
                MessageBox.Show("Recv_Command Error -1 !!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return ret;
        }
        //UU CODEC
        private byte encode(byte c)
        {
            // Maps a 6-bit value to a printable character by adding 0x20, except that 0 becomes
            // 0x60 (the backquote) instead of a space. Line lengths use it too: 45 becomes 0x4D
            // and 17 becomes 0x31.
            if (c == 0)
            {
                return 0x60;
            }
            return (byte)(c + 0x20);
        }

        /// <summary>
        /// Writes one uuencoded line at outbuf[out_idx] (a length character, four characters per
        /// three input bytes, then CR LF) and returns the sum of the count input bytes. A 45-byte
        /// line takes 1 + 60 + 2 = 63 bytes, and a 17-byte line takes 1 + 24 + 2 = 27, which are
        /// the datagram sizes the worker sends and expects. When 1 or 2 bytes remain, the last
        /// group is padded by repeating input bytes, and the padding is not added to the sum.
        /// </summary>
        private uint uuencode(byte[] inbuf, int in_idx, ref byte[] outbuf, int out_idx, int count)
        {
            uint sum = 0;
            int i = in_idx;
            int j = out_idx + 1;
            outbuf[out_idx] = encode((byte)count);
            while (count > 0)
            {
                byte b1, b2;
                if (count >= 3)
                {
                    b1 = inbuf[i + 1];
                    b2 = inbuf[i + 2];
                    sum += (uint)inbuf[i] + (uint)inbuf[i + 1] + (uint)inbuf[i + 2];
                }
                else if (count == 2)
                {
                    b1 = inbuf[i + 1];
                    b2 = inbuf[i + 1];
                    sum += (uint)inbuf[i] + (uint)inbuf[i + 1] + 0;
                }
                else
                {
                    b1 = inbuf[i];
                    b2 = inbuf[i];
                    sum += inbuf[i];
                }

                // Splits the 24 bits of inbuf[i], b1 and b2 into four 6-bit values. For example,
                // bytes 0x41 0x42 0x43 give 16, 20, 9 and 3, encoded as 0x30, 0x34, 0x29 and 0x23.
                outbuf[j] = encode((byte)((inbuf[i] >> 2) & 0x3F));
                outbuf[j + 1] = encode((byte)(((inbuf[i] << 4) & 0x30) + ((b1 >> 4) & 0xf)));
                outbuf[j + 2] = encode((byte)(((b1 << 2) & 0x3c) + ((b2 >> 6) & 0x3)));
                outbuf[j + 3] = encode((byte)(b2 & 0x3f));

                count -= 3;
                i += 3;
                j += 4;
            }
            outbuf[j] = (byte)'\r';
            outbuf[j + 1] = (byte)'\n';
            return sum;
        }

        /// <summary>
        /// Reverses encode: 0x60 gives 0, and any other character gives its value minus 0x20.
        /// </summary>
        private byte decode(byte c)
        {
            if (c == 0x60)
            {
                return 0;
            }
            return (byte)(c - 0x20);
        }

        /// <summary>
        /// Decodes one line starting at inbuf[in_idx] into outbuf and returns the sum of the
        /// decoded bytes. The first character gives the byte count, and a count outside 1 to 45
        /// decodes nothing and returns 0. Each full group of four characters yields three bytes; a
        /// final group holding 1 or 2 bytes adds just those bytes to the sum and ends the loop.
        /// DecodeData uses only the sum.
        /// </summary>
        private uint uudecode(byte[] inbuf, int in_idx, ref byte[] outbuf, int out_idx)
        {
            int i = in_idx + 1;
            int j = out_idx;
            uint sum = 0;
            int count = decode(inbuf[in_idx]);
            while (count > 0 && count <= 45)
            {
                if (count >= 3)
                {
                    outbuf[j] = (byte)((decode(inbuf[i]) << 2) | (decode(inbuf[i + 1]) >> 4));
                    outbuf[j + 1] = (byte)((decode(inbuf[i + 1]) << 4) | (decode(inbuf[i + 2]) >> 2));
                    outbuf[j + 2] = (byte)((decode(inbuf[i + 2]) << 6) | decode(inbuf[i + 3]));

                    sum = sum + outbuf[j + 0] + outbuf[j + 1] + outbuf[j + 2];
                    j += 3;
                    i += 4;
                    count -= 3;
                }
                else
                {
                    if (count >= 1)
                    {
                        outbuf[j] = (byte)((decode(inbuf[i]) << 2) | (decode(inbuf[i + 1]) >> 4));
                        sum += outbuf[j];
                        j++;
                    }

                    if (count >= 2)
                    {
                        outbuf[j + 1] = (byte)((decode(inbuf[i + 1]) << 4) | (decode(inbuf[i + 2]) >> 2));
                        sum += outbuf[j + 1];
                        j++;
                    }
                    count -= 3;
                    break;
                }
            }
            return sum;
        }

        /// <summary>
        /// Builds one 1024-byte chunk from C:\fwtemp\datafile, starting at the 1-based line given
        /// by line, and uuencodes it as two 512-byte halves. Each half is 11 lines of 45 bytes plus
        /// one of 17 (11 × 45 + 17 = 512), stored at outbuf offsets 0 and 720 (11 × 63 + 27 = 720),
        /// 1440 bytes in all. datasum_1 and datasum_2 receive the byte sums of the two halves.
        /// Afterwards line moves back 64 lines, so repeated calls walk the file from its end toward
        /// its start.
        /// </summary>
        private void EncodeData(ref byte[] outbuf, ref int line, ref uint datasum_1, ref uint datasum_2)
        {
            String datafile = @"C:\fwtemp\datafile";
            // The whole file is read again on every call, once per chunk.
            String[] lines = File.ReadAllLines(datafile);
            byte[] inputdata = new byte[1024];
            int datalen = 0;
            int previnx = line;
            int inx = line - 1;
            uint sum = 0;
            datasum_1 = datasum_2 = sum = 0;
            while (datalen < 1024)
            {
                for (int i = 0; i < lines[inx].Length / 2; i++)
                {
                    inputdata[datalen + i] = Convert.ToByte(lines[inx].Substring(i * 2, 2), 16);
                }
                datalen += lines[inx].Length / 2;
                inx++;
                if (inx == lines.Length && datalen < 1024)
                {
                    for (int i = 0; i < (1024 - datalen); i++)
                    {
                        inputdata[datalen + i] = 0xFF;
                    }
                    datalen = 1024;
                }
            }

            for (int i = 0; i < 12; i++)
            {
                if (i == 11)
                {
                    sum += uuencode(inputdata, (i * 45), ref outbuf, (i * 63), 17);
                    datasum_1 = sum;
                }
                else
                {
                    sum += uuencode(inputdata, (i * 45), ref outbuf, (i * 63), 45);
                }
            }

            sum = 0;
            for (int i = 0; i < 12; i++)
            {
                if (i == 11)
                {
                    sum += uuencode(inputdata, 512 + (i * 45), ref outbuf, 720 + (i * 63), 17);
                    datasum_2 = sum;
                }
                else
                {
                    sum += uuencode(inputdata, 512 + (i * 45), ref outbuf, 720 + (i * 63), 45);
                }
            }
            line = previnx - hexfile.perflashwriteline;
        }

        /// <summary>
        /// Decodes one received half, 12 lines at 63-byte steps, into 512 bytes and returns true
        /// when their byte sum equals datasum_1, the sum the device sent after the data. The
        /// decoded bytes are summed, not compared with the file.
        /// </summary>
        private bool DecodeData(byte[] inbuf, uint datasum_1)
        {
            bool ret = true;
            int i = 0;
            byte[] tmpoutdata = new byte[512];
            uint sum = 0;
            for (i = 0; i < 12; i++)
            {
                if (i == 11)
                {
                    // The 17-byte last line lands at 11 × 45 = 495, filling the buffer up to 512.
                    sum += uudecode(inbuf, (i * 63), ref tmpoutdata, (i * 17));
                }
                else
                {
                    sum += uudecode(inbuf, (i * 63), ref tmpoutdata, (i * 45));
                }
            }
            if (datasum_1 != sum)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Performs the single step named by Job_Step on the worker thread and leaves its outcome
        /// in JobRet, from which RunWorkerCompleted picks the next step. Each exchange sends a
        /// command datagram and then waits up to 1000 ms for a reply text, with pauses of
        /// UDPTxDelay ms between sends. Every early exit leaves JobRet false, which
        /// RunWorkerCompleted treats as a failure.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            int blockcount = 0;
            int index = 0;
            switch (Job_Step)
            {
                case (byte)UpdateSteps.Handshake:
                    // Four exchanges, in which both replies must arrive; any missing reply ends
                    // the step.
                    JobRet = Send_Command("?\r\n");
                    if (!JobRet)
                    {
                        return;
                    }
                    JobRet = Recv_Command("Synchronized\r\n", 1000);
                    if (!JobRet)
                    {
                        return;
                    }
                    Thread.Sleep(UDPTxDelay);
                    JobRet = Send_Command("Synchronized\r\n");
                    if (!JobRet)
                    {
                        return;
                    }
                    JobRet = Recv_Command("OK\r\n", 1000);
                    if (!JobRet)
                    {
                        return;
                    }
                    break;
                case (byte)UpdateSteps.Erase:
                    Thread.Sleep(UDPTxDelay);
                    // Each block gets the same three commands, each answered by "0": U 23130, then
                    // P and E, which name the block twice and then the bank. Block numbers start
                    // at baseblock; for example, bank 0 with 7 blocks uses blocks 2 through 8.
                    for (blockcount = 0; blockcount < hexfile.blocks; blockcount++)
                    {
                        String block = (hexfile.baseblock + (UInt32)blockcount).ToString();

                        JobRet = Send_Command("U 23130\r\n");
                        if (!JobRet)
                        {
                            break;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            break;
                        }
                        Thread.Sleep(UDPTxDelay);
                        JobRet = Send_Command("P " + block + " " + block + " " + BANK_SEL.ToString() + "\r\n");
                        if (!JobRet)
                        {
                            break;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            break;
                        }
                        Thread.Sleep(UDPTxDelay);
                        JobRet = Send_Command("E " + block + " " + block + " " + BANK_SEL.ToString() + "\r\n");
                        if (!JobRet)
                        {
                            break;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            break;
                        }
                        Thread.Sleep(UDPTxDelay);
                        PBarValue += 1;
                    }
                    // A break leaves blockcount below blocks, which is how a failure inside the
                    // loop is detected; JobRet is already false at that point.
                    if (blockcount != hexfile.blocks)
                    {
                        JobRet = false;
                        return;
                    }
                    break;
                case (byte)UpdateSteps.Download:
                    Thread.Sleep(UDPTxDelay);

                    // Download sends U 23130 once for the whole step, then runs one round per
                    // 1024-byte chunk.
                    JobRet = Send_Command("U 23130\r\n");
                    if (!JobRet)
                    {
                        return;
                    }
                    JobRet = Recv_Command("0\r\n", 1000);
                    if (!JobRet)
                    {
                        return;
                    }

                    // Starts at the datafile line and flash address of the last chunk, and each
                    // round moves both back by one chunk, so chunks go from the end of the image
                    // toward its start. For example, flash_addr F with 69 chunks copies to F, F −
                    // 1024, and so on down to F − 68 × 1024.
                    int blknum = (int)hexfile.firstdataline;
                    uint datasum_1 = 0, datasum_2 = 0;
                    UInt32 srcaddr = hexfile.flash_addr;
                    for (blockcount = 0; blockcount < hexfile.writecount; blockcount++)
                    {
                        Thread.Sleep(UDPTxDelay);
                        // First half: once the W command is answered by "0", twelve datagrams of
                        // uuencoded lines follow (63 bytes each, the last 27), then the decimal
                        // byte sum, which must be answered by "OK".
                        JobRet = Send_Command("W 268436224 512\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }

                        byte[] outdatabuf = new byte[1440];
                        Thread.Sleep(UDPTxDelay);
                        EncodeData(ref outdatabuf, ref blknum, ref datasum_1, ref datasum_2);

                        for (index = 0; index < 12; index++)
                        {
                            if (index == 11)
                            {
                                JobRet = Send_Command(outdatabuf, index * 63, 27);
                            }
                            else
                            {
                                JobRet = Send_Command(outdatabuf, index * 63, 63);
                            }
                            if (!JobRet)
                            {
                                return;
                            }
                            Thread.Sleep(UDPTxDelay);
                        }
                        JobRet = Send_Command(datasum_1.ToString() + "\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("OK\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }

                        Thread.Sleep(UDPTxDelay);
                        // The second half goes to an address 512 above the first W target and is
                        // taken from outbuf offset 720.
                        JobRet = Send_Command("W 268436736 512\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }
                        Thread.Sleep(UDPTxDelay);

                        for (index = 0; index < 12; index++)
                        {
                            if (index == 11)
                            {
                                JobRet = Send_Command(outdatabuf, 720 + (index * 63), 27);
                            }
                            else
                            {
                                JobRet = Send_Command(outdatabuf, 720 + (index * 63), 63);
                            }
                            if (!JobRet)
                            {
                                return;
                            }
                            Thread.Sleep(UDPTxDelay);
                        }
                        JobRet = Send_Command(datasum_2.ToString() + "\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("OK\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }

                        Thread.Sleep(UDPTxDelay);
                        // P 0 14 and then C, which names srcaddr, the first W target and 1024,
                        // each answered by "0", finish the chunk.
                        JobRet = Send_Command("P 0 14 "+BANK_SEL.ToString()+"\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }
                        Thread.Sleep(UDPTxDelay);

                        String Command = "C " + srcaddr.ToString() + " 268436224 1024\r\n";
                        JobRet = Send_Command(Command);
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }

                        srcaddr = srcaddr - 1024;
                        PBarValue += 1;
                    }
                    break;
                // Verify reads back 2 × writecount halves of 512 bytes, from base_flash_addr
                // upward. For each half, "R addr 512" must be answered by "0", then exactly twelve
                // datagrams of 63 bytes (the last 27) must arrive, and any other size fails. Next
                // comes a datagram with the decimal sum, which Convert.ToUInt32 parses with
                // trailing CR LF allowed as whitespace. The half passes when DecodeData's sum
                // matches, and "OK" is then sent.
                case (byte)UpdateSteps.Verify:
                    uint datasum3 = 0;
                    UInt32 readaddr = hexfile.base_flash_addr;
                    byte[] indatabuf = new byte[1440];
                    byte[] tmpindatabuf = new byte[63];
                    int outputlength = 0;
                    for (blockcount = 0; blockcount < (hexfile.writecount * 2); blockcount++)
                    {
                        Thread.Sleep(UDPTxDelay);
                        String Command = "R " + readaddr.ToString() + " 512\r\n";
                        JobRet = Send_Command(Command);
                        if (!JobRet)
                        {
                            return;
                        }
                        JobRet = Recv_Command("0\r\n", 1000);
                        if (!JobRet)
                        {
                            return;
                        }

                        for (index = 0; index < 12; index++)
                        {
                            // Cleared so that a short datagram leaves no bytes from the previous
                            // one.
                            Array.Clear(tmpindatabuf, 0, tmpindatabuf.Length);
                            if (index == 11)
                            {
                                JobRet = Recv_Command(ref tmpindatabuf, ref outputlength, 1000);
                                if (!JobRet||(outputlength != 27))
                                {
                                    JobRet = false;
                                    return;
                                }
                                Array.Copy(tmpindatabuf, 0, indatabuf, index * 63, outputlength);
                            }
                            else
                            {                                
                                JobRet = Recv_Command(ref tmpindatabuf, ref outputlength, 1000);
                                if (!JobRet||(outputlength != 63))
                                {
                                    JobRet = false;
                                    return;
                                }
                                Array.Copy(tmpindatabuf, 0, indatabuf, index * 63, outputlength);
                            }
                        }

                        Array.Clear(tmpindatabuf, 0, tmpindatabuf.Length);
                        JobRet = Recv_Command(ref tmpindatabuf, ref outputlength, 1000);
                        if (!JobRet)
                        {
                            return;
                        }
                        String rcvdatasum = Encoding.UTF8.GetString(tmpindatabuf, 0, outputlength);
                        datasum3 = Convert.ToUInt32(rcvdatasum);
                        JobRet = DecodeData(indatabuf, datasum3);
                        if (!JobRet)
                        {
                            return;
                        }
                        Thread.Sleep(UDPTxDelay);
                        JobRet = Send_Command("OK\r\n");
                        if (!JobRet)
                        {
                            return;
                        }
                        readaddr = readaddr + 512;
                        PBarValue++;
                    }
                    break;
            }
        }

        private void backgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread after DoWork ends, so it can set Job_Step and start the worker
            // again. Any failure sets UpdateResult to -1, which timer1_Tick then uses to reset the
            // form. A step that threw has failed, whatever JobRet held before.
            if (e.Error != null)
            {
                JobRet = false;
            }
            // On success the chain runs Handshake, Erase, Download, then Verify only when
            // Enable_Verify is set, restarting the worker with the next step each time; the last
            // successful step sets UpdateResult to 1.
            switch (Job_Step)
            {
                case (byte)UpdateSteps.Handshake:
                    if (JobRet)
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "抹除中...";
                        }
                        else
                        {
                            Progress_LB.Text = "Erasing...";
                        }

                        Job_Step = (byte)UpdateSteps.Erase;
                        backgroundWorker1.RunWorkerAsync();
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "更新失敗";
                        }
                        else
                        {
                            Progress_LB.Text = "Update Failed";
                        }
                        UpdateResult = -1;
                    }
                    break;
                case (byte)UpdateSteps.Erase:
                    if (JobRet)
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "下載中...";
                        }
                        else
                        {
                            Progress_LB.Text = "Programming...";
                        }
                        Job_Step = (byte)UpdateSteps.Download;
                        backgroundWorker1.RunWorkerAsync();
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "更新失敗";
                        }
                        else
                        {
                            Progress_LB.Text = "Update Failed";
                        }
                        UpdateResult = -1;
                    }
                    break;
                case (byte)UpdateSteps.Download:
                    if (JobRet)
                    {
                        if (hexfile.Enable_Verify)
                        {
                            if (lang == 0)
                            {
                                Progress_LB.Text = "驗證中...";
                            }
                            else
                            {
                                Progress_LB.Text = "Verifying...";
                            }
                            Job_Step = (byte)UpdateSteps.Verify;
                            backgroundWorker1.RunWorkerAsync();
                        }
                        else
                        {
                            if (lang == 0)
                            {
                                Progress_LB.Text = "更新完成";
                            }
                            else
                            {
                                Progress_LB.Text = "Update OK";
                            }
                            UpdateResult = 1;
                        }
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "更新失敗";
                        }
                        else
                        {
                            Progress_LB.Text = "Update Failed";
                        }
                        UpdateResult = -1;
                    }
                    break;
                case (byte)UpdateSteps.Verify:
                    if (JobRet)
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "更新完成";
                        }
                        else
                        {
                            Progress_LB.Text = "Update OK";
                        }
                        UpdateResult = 1;
                    }
                    else
                    {
                        if (lang == 0)
                        {
                            Progress_LB.Text = "更新失敗";
                        }
                        else
                        {
                            Progress_LB.Text = "Update Failed";
                        }
                        UpdateResult = -1;
                    }
                    break;
            }            
        }

    }
}
