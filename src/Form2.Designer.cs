namespace Firmware_Update_Tool
{
    partial class Form2
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.ReInitETH_CKB = new System.Windows.Forms.CheckBox();
            this.label7 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.IP4_TB = new System.Windows.Forms.TextBox();
            this.IP3_TB = new System.Windows.Forms.TextBox();
            this.IP2_TB = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.IP1_TB = new System.Windows.Forms.TextBox();
            this.EthInterface_CB = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.UnCompress_BTN = new System.Windows.Forms.Button();
            this.Compress_BTN = new System.Windows.Forms.Button();
            this.Browser_BTN = new System.Windows.Forms.Button();
            this.FilePath_TB = new System.Windows.Forms.TextBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.UnPack_BTN = new System.Windows.Forms.Button();
            this.Pack_BTN = new System.Windows.Forms.Button();
            this.Update_BTN = new System.Windows.Forms.Button();
            this.Progress_PB = new System.Windows.Forms.ProgressBar();
            this.Progress_LB = new System.Windows.Forms.Label();
            this.HEX_CKB = new System.Windows.Forms.CheckBox();
            this.HEX_CKB_LB = new System.Windows.Forms.Label();
            this.VERIFY_CKB_LB = new System.Windows.Forms.Label();
            this.VERIFY_CKB = new System.Windows.Forms.CheckBox();
            this.UDPTXDELAY_TB = new System.Windows.Forms.TextBox();
            this.errcnt_LB = new System.Windows.Forms.Label();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label6 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.ReInitETH_CKB);
            this.groupBox1.Controls.Add(this.label7);
            this.groupBox1.Controls.Add(this.label4);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.IP4_TB);
            this.groupBox1.Controls.Add(this.IP3_TB);
            this.groupBox1.Controls.Add(this.IP2_TB);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.IP1_TB);
            this.groupBox1.Controls.Add(this.EthInterface_CB);
            this.groupBox1.Location = new System.Drawing.Point(13, 13);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(372, 98);
            this.groupBox1.TabIndex = 1;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "1. Download Interface";
            // 
            // ReInitETH_CKB
            // 
            this.ReInitETH_CKB.AutoSize = true;
            this.ReInitETH_CKB.Location = new System.Drawing.Point(94, 77);
            this.ReInitETH_CKB.Name = "ReInitETH_CKB";
            this.ReInitETH_CKB.Size = new System.Drawing.Size(15, 14);
            this.ReInitETH_CKB.TabIndex = 9;
            this.ReInitETH_CKB.UseVisualStyleBackColor = true;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(7, 78);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(85, 12);
            this.label7.TabIndex = 8;
            this.label7.Text = "Re-start Interface";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label4.Location = new System.Drawing.Point(250, 52);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(13, 16);
            this.label4.TabIndex = 4;
            this.label4.Text = ".";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label3.Location = new System.Drawing.Point(184, 52);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(13, 16);
            this.label3.TabIndex = 4;
            this.label3.Text = ".";
            // 
            // IP4_TB
            // 
            this.IP4_TB.Location = new System.Drawing.Point(269, 49);
            this.IP4_TB.MaxLength = 3;
            this.IP4_TB.Name = "IP4_TB";
            this.IP4_TB.Size = new System.Drawing.Size(44, 22);
            this.IP4_TB.TabIndex = 4;
            this.IP4_TB.Text = "1";
            this.IP4_TB.TextChanged += new System.EventHandler(this.IP4_TB_TextChanged);
            this.IP4_TB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP4_TB_KeyPress);
            // 
            // IP3_TB
            // 
            this.IP3_TB.Location = new System.Drawing.Point(203, 49);
            this.IP3_TB.MaxLength = 3;
            this.IP3_TB.Name = "IP3_TB";
            this.IP3_TB.Size = new System.Drawing.Size(44, 22);
            this.IP3_TB.TabIndex = 3;
            this.IP3_TB.Text = "255";
            this.IP3_TB.TextChanged += new System.EventHandler(this.IP3_TB_TextChanged);
            this.IP3_TB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP3_TB_KeyPress);
            // 
            // IP2_TB
            // 
            this.IP2_TB.Location = new System.Drawing.Point(137, 49);
            this.IP2_TB.MaxLength = 3;
            this.IP2_TB.Name = "IP2_TB";
            this.IP2_TB.Size = new System.Drawing.Size(44, 22);
            this.IP2_TB.TabIndex = 2;
            this.IP2_TB.Text = "168";
            this.IP2_TB.TextChanged += new System.EventHandler(this.IP2_TB_TextChanged);
            this.IP2_TB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP2_TB_KeyPress);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("新細明體", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label2.Location = new System.Drawing.Point(118, 52);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(13, 16);
            this.label2.TabIndex = 2;
            this.label2.Text = ".";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(7, 52);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(58, 12);
            this.label1.TabIndex = 2;
            this.label1.Text = "IP Address:";
            // 
            // IP1_TB
            // 
            this.IP1_TB.Location = new System.Drawing.Point(71, 49);
            this.IP1_TB.MaxLength = 3;
            this.IP1_TB.Name = "IP1_TB";
            this.IP1_TB.Size = new System.Drawing.Size(44, 22);
            this.IP1_TB.TabIndex = 1;
            this.IP1_TB.Text = "192";
            this.IP1_TB.TextChanged += new System.EventHandler(this.IP1_TB_TextChanged);
            this.IP1_TB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.IP1_TB_KeyPress);
            // 
            // EthInterface_CB
            // 
            this.EthInterface_CB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.EthInterface_CB.DropDownWidth = 360;
            this.EthInterface_CB.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.EthInterface_CB.FormattingEnabled = true;
            this.EthInterface_CB.Location = new System.Drawing.Point(6, 22);
            this.EthInterface_CB.Name = "EthInterface_CB";
            this.EthInterface_CB.Size = new System.Drawing.Size(360, 20);
            this.EthInterface_CB.TabIndex = 0;
            this.EthInterface_CB.SelectedIndexChanged += new System.EventHandler(this.EthInterface_CB_SelectedIndexChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.UnCompress_BTN);
            this.groupBox2.Controls.Add(this.Compress_BTN);
            this.groupBox2.Controls.Add(this.Browser_BTN);
            this.groupBox2.Controls.Add(this.FilePath_TB);
            this.groupBox2.Location = new System.Drawing.Point(13, 117);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(372, 88);
            this.groupBox2.TabIndex = 2;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "2. Firmware Path";
            // 
            // UnCompress_BTN
            // 
            this.UnCompress_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.UnCompress_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.UnCompress_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.UnCompress_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.UnCompress_BTN.Location = new System.Drawing.Point(67, 51);
            this.UnCompress_BTN.Name = "UnCompress_BTN";
            this.UnCompress_BTN.Size = new System.Drawing.Size(55, 31);
            this.UnCompress_BTN.TabIndex = 1;
            this.UnCompress_BTN.Text = "fw2hex";
            this.UnCompress_BTN.UseVisualStyleBackColor = false;
            this.UnCompress_BTN.Visible = false;
            this.UnCompress_BTN.Click += new System.EventHandler(this.UnCompress_BTN_Click);
            // 
            // Compress_BTN
            // 
            this.Compress_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.Compress_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Compress_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Compress_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.Compress_BTN.Location = new System.Drawing.Point(6, 51);
            this.Compress_BTN.Name = "Compress_BTN";
            this.Compress_BTN.Size = new System.Drawing.Size(55, 31);
            this.Compress_BTN.TabIndex = 1;
            this.Compress_BTN.Text = "hex2fw";
            this.Compress_BTN.UseVisualStyleBackColor = false;
            this.Compress_BTN.Visible = false;
            this.Compress_BTN.Click += new System.EventHandler(this.Compress_BTN_Click);
            // 
            // Browser_BTN
            // 
            this.Browser_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.Browser_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Browser_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Browser_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.Browser_BTN.Location = new System.Drawing.Point(271, 50);
            this.Browser_BTN.Name = "Browser_BTN";
            this.Browser_BTN.Size = new System.Drawing.Size(95, 31);
            this.Browser_BTN.TabIndex = 1;
            this.Browser_BTN.Text = "Browser...";
            this.Browser_BTN.UseVisualStyleBackColor = false;
            this.Browser_BTN.Click += new System.EventHandler(this.Browser_BTN_Click);
            // 
            // FilePath_TB
            // 
            this.FilePath_TB.Location = new System.Drawing.Point(6, 22);
            this.FilePath_TB.Name = "FilePath_TB";
            this.FilePath_TB.ReadOnly = true;
            this.FilePath_TB.Size = new System.Drawing.Size(360, 22);
            this.FilePath_TB.TabIndex = 0;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.pictureBox1);
            this.groupBox3.Controls.Add(this.label5);
            this.groupBox3.Controls.Add(this.UnPack_BTN);
            this.groupBox3.Controls.Add(this.Pack_BTN);
            this.groupBox3.Controls.Add(this.Update_BTN);
            this.groupBox3.Location = new System.Drawing.Point(13, 225);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(372, 88);
            this.groupBox3.TabIndex = 3;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "3. Firmware Update";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(9, 38);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(52, 44);
            this.pictureBox1.TabIndex = 2;
            this.pictureBox1.TabStop = false;
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Font = new System.Drawing.Font("新細明體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label5.Location = new System.Drawing.Point(68, 18);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(246, 13);
            this.label5.TabIndex = 0;
            this.label5.Text = "Click \"Update\" button to start firmware updating!!";
            // 
            // UnPack_BTN
            // 
            this.UnPack_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.UnPack_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.UnPack_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.UnPack_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.UnPack_BTN.Location = new System.Drawing.Point(151, 51);
            this.UnPack_BTN.Name = "UnPack_BTN";
            this.UnPack_BTN.Size = new System.Drawing.Size(74, 31);
            this.UnPack_BTN.TabIndex = 1;
            this.UnPack_BTN.Text = "解Data.bin";
            this.UnPack_BTN.UseVisualStyleBackColor = false;
            this.UnPack_BTN.Visible = false;
            this.UnPack_BTN.Click += new System.EventHandler(this.UnPack_BTN_Click);
            // 
            // Pack_BTN
            // 
            this.Pack_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.Pack_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Pack_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Pack_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.Pack_BTN.Location = new System.Drawing.Point(71, 51);
            this.Pack_BTN.Name = "Pack_BTN";
            this.Pack_BTN.Size = new System.Drawing.Size(74, 31);
            this.Pack_BTN.TabIndex = 1;
            this.Pack_BTN.Text = "壓Data.bin";
            this.Pack_BTN.UseVisualStyleBackColor = false;
            this.Pack_BTN.Visible = false;
            this.Pack_BTN.Click += new System.EventHandler(this.Pack_BTN_Click);
            // 
            // Update_BTN
            // 
            this.Update_BTN.BackColor = System.Drawing.SystemColors.Highlight;
            this.Update_BTN.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.Update_BTN.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Update_BTN.ForeColor = System.Drawing.SystemColors.Info;
            this.Update_BTN.Location = new System.Drawing.Point(269, 51);
            this.Update_BTN.Name = "Update_BTN";
            this.Update_BTN.Size = new System.Drawing.Size(95, 31);
            this.Update_BTN.TabIndex = 1;
            this.Update_BTN.Text = "Update";
            this.Update_BTN.UseVisualStyleBackColor = false;
            this.Update_BTN.Click += new System.EventHandler(this.Update_BTN_Click);
            // 
            // Progress_PB
            // 
            this.Progress_PB.Location = new System.Drawing.Point(13, 319);
            this.Progress_PB.Name = "Progress_PB";
            this.Progress_PB.Size = new System.Drawing.Size(263, 23);
            this.Progress_PB.TabIndex = 4;
            // 
            // Progress_LB
            // 
            this.Progress_LB.BackColor = System.Drawing.Color.Gold;
            this.Progress_LB.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Progress_LB.Font = new System.Drawing.Font("新細明體", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Progress_LB.Location = new System.Drawing.Point(285, 319);
            this.Progress_LB.Name = "Progress_LB";
            this.Progress_LB.Size = new System.Drawing.Size(92, 23);
            this.Progress_LB.TabIndex = 5;
            this.Progress_LB.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // HEX_CKB
            // 
            this.HEX_CKB.AutoSize = true;
            this.HEX_CKB.Location = new System.Drawing.Point(22, 209);
            this.HEX_CKB.Name = "HEX_CKB";
            this.HEX_CKB.Size = new System.Drawing.Size(15, 14);
            this.HEX_CKB.TabIndex = 7;
            this.HEX_CKB.UseVisualStyleBackColor = true;
            this.HEX_CKB.Visible = false;
            // 
            // HEX_CKB_LB
            // 
            this.HEX_CKB_LB.AutoSize = true;
            this.HEX_CKB_LB.Font = new System.Drawing.Font("新細明體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.HEX_CKB_LB.Location = new System.Drawing.Point(37, 209);
            this.HEX_CKB_LB.Name = "HEX_CKB_LB";
            this.HEX_CKB_LB.Size = new System.Drawing.Size(66, 13);
            this.HEX_CKB_LB.TabIndex = 8;
            this.HEX_CKB_LB.Text = "HEX update";
            this.HEX_CKB_LB.Visible = false;
            // 
            // VERIFY_CKB_LB
            // 
            this.VERIFY_CKB_LB.AutoSize = true;
            this.VERIFY_CKB_LB.Font = new System.Drawing.Font("新細明體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.VERIFY_CKB_LB.Location = new System.Drawing.Point(131, 210);
            this.VERIFY_CKB_LB.Name = "VERIFY_CKB_LB";
            this.VERIFY_CKB_LB.Size = new System.Drawing.Size(38, 13);
            this.VERIFY_CKB_LB.TabIndex = 9;
            this.VERIFY_CKB_LB.Text = "Verify";
            this.VERIFY_CKB_LB.Visible = false;
            // 
            // VERIFY_CKB
            // 
            this.VERIFY_CKB.AutoSize = true;
            this.VERIFY_CKB.Checked = true;
            this.VERIFY_CKB.CheckState = System.Windows.Forms.CheckState.Checked;
            this.VERIFY_CKB.Location = new System.Drawing.Point(115, 209);
            this.VERIFY_CKB.Name = "VERIFY_CKB";
            this.VERIFY_CKB.Size = new System.Drawing.Size(15, 14);
            this.VERIFY_CKB.TabIndex = 13;
            this.VERIFY_CKB.UseVisualStyleBackColor = true;
            this.VERIFY_CKB.Visible = false;
            // 
            // UDPTXDELAY_TB
            // 
            this.UDPTXDELAY_TB.Location = new System.Drawing.Point(169, 205);
            this.UDPTXDELAY_TB.MaxLength = 3;
            this.UDPTXDELAY_TB.Name = "UDPTXDELAY_TB";
            this.UDPTXDELAY_TB.Size = new System.Drawing.Size(27, 22);
            this.UDPTXDELAY_TB.TabIndex = 12;
            this.UDPTXDELAY_TB.Text = "20";
            this.UDPTXDELAY_TB.Visible = false;
            // 
            // errcnt_LB
            // 
            this.errcnt_LB.AutoSize = true;
            this.errcnt_LB.Font = new System.Drawing.Font("新細明體", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.errcnt_LB.ForeColor = System.Drawing.Color.Red;
            this.errcnt_LB.Location = new System.Drawing.Point(383, 330);
            this.errcnt_LB.Name = "errcnt_LB";
            this.errcnt_LB.Size = new System.Drawing.Size(12, 12);
            this.errcnt_LB.TabIndex = 14;
            this.errcnt_LB.Text = "0";
            this.errcnt_LB.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.CheckFileExists = false;
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Font = new System.Drawing.Font("新細明體", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.label6.Location = new System.Drawing.Point(196, 209);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(79, 13);
            this.label6.TabIndex = 15;
            this.label6.Text = "UDP Tx Delay";
            this.label6.Visible = false;
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(398, 348);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.errcnt_LB);
            this.Controls.Add(this.VERIFY_CKB_LB);
            this.Controls.Add(this.VERIFY_CKB);
            this.Controls.Add(this.UDPTXDELAY_TB);
            this.Controls.Add(this.HEX_CKB_LB);
            this.Controls.Add(this.HEX_CKB);
            this.Controls.Add(this.Progress_LB);
            this.Controls.Add(this.Progress_PB);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "Form2";
            this.Text = "FW_Update_Tool v3.22";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form2_FormClosing);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox IP4_TB;
        private System.Windows.Forms.TextBox IP3_TB;
        private System.Windows.Forms.TextBox IP2_TB;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox IP1_TB;
        private System.Windows.Forms.ComboBox EthInterface_CB;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button UnCompress_BTN;
        private System.Windows.Forms.Button Compress_BTN;
        private System.Windows.Forms.Button Browser_BTN;
        private System.Windows.Forms.TextBox FilePath_TB;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Button UnPack_BTN;
        private System.Windows.Forms.Button Pack_BTN;
        private System.Windows.Forms.Button Update_BTN;
        private System.Windows.Forms.ProgressBar Progress_PB;
        private System.Windows.Forms.Label Progress_LB;
        private System.Windows.Forms.CheckBox HEX_CKB;
        private System.Windows.Forms.Label HEX_CKB_LB;
        private System.Windows.Forms.Label VERIFY_CKB_LB;
        private System.Windows.Forms.CheckBox VERIFY_CKB;
        private System.Windows.Forms.TextBox UDPTXDELAY_TB;
        private System.Windows.Forms.Label errcnt_LB;
        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.CheckBox ReInitETH_CKB;
        private System.Windows.Forms.Label label7;
    }
}
