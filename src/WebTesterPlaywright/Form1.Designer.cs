namespace WebTesterPlaywright
{
    partial class Form1
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            button1 = new Button();
            button2 = new Button();
            groupBox1 = new GroupBox();
            button5 = new Button();
            groupBox2 = new GroupBox();
            button3 = new Button();
            groupBox3 = new GroupBox();
            button6 = new Button();
            numericUpDown3 = new NumericUpDown();
            label6 = new Label();
            label5 = new Label();
            numericUpDown2 = new NumericUpDown();
            checkBox3 = new CheckBox();
            checkBox2 = new CheckBox();
            label1 = new Label();
            numericUpDown1 = new NumericUpDown();
            checkBox1 = new CheckBox();
            label2 = new Label();
            buttonResume = new Button();
            comboBox2 = new ComboBox();
            label4 = new Label();
            comboBox1 = new ComboBox();
            label3 = new Label();
            button4 = new Button();
            textBoxLog = new TextBox();
            groupBox1.SuspendLayout();
            groupBox2.SuspendLayout();
            groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDown3).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown2).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown1).BeginInit();
            SuspendLayout();
            // 
            // button1
            // 
            button1.BackColor = Color.MistyRose;
            button1.Location = new Point(6, 54);
            button1.Name = "button1";
            button1.Size = new Size(116, 23);
            button1.TabIndex = 0;
            button1.Text = "開始";
            button1.UseVisualStyleBackColor = false;
            button1.Click += button1_Click;
            // 
            // button2
            // 
            button2.Location = new Point(6, 22);
            button2.Name = "button2";
            button2.Size = new Size(288, 23);
            button2.TabIndex = 1;
            button2.Text = "仕様書を選択する";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // groupBox1
            // 
            groupBox1.Controls.Add(button5);
            groupBox1.Controls.Add(button2);
            groupBox1.Location = new Point(12, 12);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new Size(384, 56);
            groupBox1.TabIndex = 2;
            groupBox1.TabStop = false;
            groupBox1.Text = "仕様書";
            // 
            // button5
            // 
            button5.Location = new Point(300, 22);
            button5.Name = "button5";
            button5.Size = new Size(78, 23);
            button5.TabIndex = 2;
            button5.Text = "形式チェック";
            button5.UseVisualStyleBackColor = true;
            button5.Click += button5_Click;
            // 
            // groupBox2
            // 
            groupBox2.Controls.Add(button3);
            groupBox2.Location = new Point(12, 74);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new Size(384, 55);
            groupBox2.TabIndex = 3;
            groupBox2.TabStop = false;
            groupBox2.Text = "エビデンスフォルダ　※仕様書を選択すると自動的に決定されます";
            // 
            // button3
            // 
            button3.Location = new Point(6, 22);
            button3.Name = "button3";
            button3.Size = new Size(372, 23);
            button3.TabIndex = 1;
            button3.Text = "エビデンスフォルダを選択する";
            button3.UseVisualStyleBackColor = true;
            button3.Click += button3_Click;
            // 
            // groupBox3
            // 
            groupBox3.Controls.Add(button6);
            groupBox3.Controls.Add(numericUpDown3);
            groupBox3.Controls.Add(label6);
            groupBox3.Controls.Add(label5);
            groupBox3.Controls.Add(numericUpDown2);
            groupBox3.Controls.Add(checkBox3);
            groupBox3.Controls.Add(checkBox2);
            groupBox3.Controls.Add(label1);
            groupBox3.Controls.Add(numericUpDown1);
            groupBox3.Controls.Add(checkBox1);
            groupBox3.Controls.Add(label2);
            groupBox3.Controls.Add(buttonResume);
            groupBox3.Controls.Add(comboBox2);
            groupBox3.Controls.Add(label4);
            groupBox3.Controls.Add(comboBox1);
            groupBox3.Controls.Add(label3);
            groupBox3.Controls.Add(button4);
            groupBox3.Controls.Add(button1);
            groupBox3.Location = new Point(12, 135);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new Size(384, 225);
            groupBox3.TabIndex = 4;
            groupBox3.TabStop = false;
            groupBox3.Text = "実行";
            // 
            // button6
            // 
            button6.Location = new Point(303, 22);
            button6.Name = "button6";
            button6.Size = new Size(75, 23);
            button6.TabIndex = 21;
            button6.Text = "お試し起動";
            button6.UseVisualStyleBackColor = true;
            button6.Click += button6_Click;
            // 
            // numericUpDown3
            // 
            numericUpDown3.Location = new Point(179, 163);
            numericUpDown3.Maximum = new decimal(new int[] { 1410065407, 2, 0, 0 });
            numericUpDown3.Name = "numericUpDown3";
            numericUpDown3.Size = new Size(57, 23);
            numericUpDown3.TabIndex = 20;
            numericUpDown3.Value = new decimal(new int[] { 1080, 0, 0, 0 });
            numericUpDown3.ValueChanged += numericUpDown3_ValueChanged;
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(158, 165);
            label6.Name = "label6";
            label6.Size = new Size(15, 15);
            label6.TabIndex = 19;
            label6.Text = "×";
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(6, 165);
            label5.Name = "label5";
            label5.Size = new Size(83, 15);
            label5.TabIndex = 18;
            label5.Text = "ブラウザサイズ：";
            // 
            // numericUpDown2
            // 
            numericUpDown2.Location = new Point(95, 163);
            numericUpDown2.Maximum = new decimal(new int[] { 1410065407, 2, 0, 0 });
            numericUpDown2.Name = "numericUpDown2";
            numericUpDown2.Size = new Size(57, 23);
            numericUpDown2.TabIndex = 17;
            numericUpDown2.Value = new decimal(new int[] { 1920, 0, 0, 0 });
            numericUpDown2.ValueChanged += numericUpDown2_ValueChanged;
            // 
            // checkBox3
            // 
            checkBox3.AutoSize = true;
            checkBox3.Location = new Point(6, 137);
            checkBox3.Name = "checkBox3";
            checkBox3.Size = new Size(179, 19);
            checkBox3.TabIndex = 16;
            checkBox3.Text = "NG発生時にデバッグモードに入る";
            checkBox3.UseVisualStyleBackColor = true;
            checkBox3.CheckedChanged += checkBox3_CheckedChanged;
            // 
            // checkBox2
            // 
            checkBox2.AutoSize = true;
            checkBox2.Checked = true;
            checkBox2.CheckState = CheckState.Checked;
            checkBox2.Location = new Point(179, 112);
            checkBox2.Name = "checkBox2";
            checkBox2.Size = new Size(154, 34);
            checkBox2.TabIndex = 15;
            checkBox2.Text = "ブラウザとエクセルを可視化\r\n※OFFは動作不安定";
            checkBox2.UseVisualStyleBackColor = true;
            checkBox2.CheckedChanged += checkBox2_CheckedChanged_1;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(6, 194);
            label1.Name = "label1";
            label1.Size = new Size(95, 15);
            label1.TabIndex = 14;
            label1.Text = "タイムアウト(ms)：";
            label1.Click += label1_Click;
            // 
            // numericUpDown1
            // 
            numericUpDown1.Increment = new decimal(new int[] { 1000, 0, 0, 0 });
            numericUpDown1.Location = new Point(107, 192);
            numericUpDown1.Maximum = new decimal(new int[] { 999999999, 0, 0, 0 });
            numericUpDown1.Name = "numericUpDown1";
            numericUpDown1.Size = new Size(66, 23);
            numericUpDown1.TabIndex = 13;
            numericUpDown1.Value = new decimal(new int[] { 5000, 0, 0, 0 });
            numericUpDown1.ValueChanged += numericUpDown1_ValueChanged_1;
            // 
            // checkBox1
            // 
            checkBox1.AutoSize = true;
            checkBox1.Checked = true;
            checkBox1.CheckState = CheckState.Checked;
            checkBox1.Location = new Point(6, 112);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new Size(167, 19);
            checkBox1.TabIndex = 6;
            checkBox1.Text = "テスト実施中は最前面に表示";
            checkBox1.UseVisualStyleBackColor = true;
            checkBox1.CheckedChanged += checkBox1_CheckedChanged;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(250, 58);
            label2.Name = "label2";
            label2.Size = new Size(19, 15);
            label2.TabIndex = 12;
            label2.Text = "｜";
            // 
            // buttonResume
            // 
            buttonResume.Enabled = false;
            buttonResume.Location = new Point(279, 54);
            buttonResume.Name = "buttonResume";
            buttonResume.Size = new Size(99, 23);
            buttonResume.TabIndex = 11;
            buttonResume.Text = "デバッグから再開";
            buttonResume.UseVisualStyleBackColor = true;
            buttonResume.Click += buttonResume_Click;
            // 
            // comboBox2
            // 
            comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox2.FormattingEnabled = true;
            comboBox2.Items.AddRange(new object[] { "空欄の場合のみ実施", "OK以外の場合実施", "すべての場合実施" });
            comboBox2.Location = new Point(139, 83);
            comboBox2.Name = "comboBox2";
            comboBox2.Size = new Size(239, 23);
            comboBox2.TabIndex = 10;
            comboBox2.SelectedIndexChanged += comboBox2_SelectedIndexChanged;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(6, 86);
            label4.Name = "label4";
            label4.Size = new Size(127, 15);
            label4.TabIndex = 9;
            label4.Text = "テストケースの結果列が：";
            // 
            // comboBox1
            // 
            comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox1.FormattingEnabled = true;
            comboBox1.Items.AddRange(new object[] { "Chromium", "Firefox", "Webkit" });
            comboBox1.Location = new Point(68, 22);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(229, 23);
            comboBox1.TabIndex = 8;
            comboBox1.SelectedIndexChanged += comboBox1_SelectedIndexChanged;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(6, 25);
            label3.Name = "label3";
            label3.Size = new Size(56, 15);
            label3.TabIndex = 7;
            label3.Text = "エンジン：";
            // 
            // button4
            // 
            button4.Location = new Point(128, 54);
            button4.Name = "button4";
            button4.Size = new Size(116, 23);
            button4.TabIndex = 6;
            button4.Text = "停止";
            button4.UseVisualStyleBackColor = true;
            button4.Click += button4_Click;
            // 
            // textBoxLog
            // 
            textBoxLog.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            textBoxLog.Location = new Point(402, 12);
            textBoxLog.Multiline = true;
            textBoxLog.Name = "textBoxLog";
            textBoxLog.ScrollBars = ScrollBars.Vertical;
            textBoxLog.Size = new Size(426, 348);
            textBoxLog.TabIndex = 5;
            // 
            // Form1
            // 
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(840, 372);
            // AutoScaleDimensionsの基準である.NET 6以降の既定フォント(net48の既定はMicrosoft Sans Serif 8.25pt)
            Font = new Font("Segoe UI", 9F);
            Controls.Add(textBoxLog);
            Controls.Add(groupBox3);
            Controls.Add(groupBox2);
            Controls.Add(groupBox1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "Form1";
            Text = "Testorion v1.0.0 -ブラウザテストを自動化-";
            FormClosing += Form1_FormClosing;
            Load += Form1_Load;
            Shown += Form1_Shown;
            groupBox1.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            groupBox3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)numericUpDown3).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown2).EndInit();
            ((System.ComponentModel.ISupportInitialize)numericUpDown1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private Button button1;
        private Button button2;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Button button3;
        private GroupBox groupBox3;
        private TextBox textBoxLog;
        private Button button4;
        private CheckBox checkBox1;
        private Label label2;
        private Button buttonResume;
        private ComboBox comboBox2;
        private Label label4;
        private ComboBox comboBox1;
        private Label label3;
        private NumericUpDown numericUpDown1;
        private Label label1;
        private Button button5;
        private CheckBox checkBox2;
        private CheckBox checkBox3;
        private Label label5;
        private NumericUpDown numericUpDown2;
        private NumericUpDown numericUpDown3;
        private Label label6;
        private Button button6;
    }
}
