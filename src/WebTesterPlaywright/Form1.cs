/*
 * Main window that gathers test settings from its controls into public fields, runs and stops
 * tests through a TestRunner it owns, and writes every log line to both the on-screen box and a
 * timestamped file. Each control's change handler copies its value into the matching field, and
 * the constructor copies the starting values once, so the runner can read the fields directly. A
 * run goes from button1_Click through the awaited RunTests and back to restoring the buttons and
 * TopMost. The stop, resume, format-check and trial-browser buttons call into the same runner.
 */
namespace WebTesterPlaywright
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Created in the constructor and given this form, after the logger is ready.
        /// </summary>
        private TestRunner tr;

        /// <summary>
        /// True only while button1_Click is awaiting RunTests; checkBox1 reads it to change TopMost
        /// during a run.
        /// </summary>
        private bool isRunning;
        public string specFilePath;
        public string evdFolderPath;
        private string logFilePath;
        public string engineName;
        /// <summary>
        /// Values line up with comboBox2's items by index: blank results only, results other than
        /// OK, and every case.
        /// </summary>
        public enum RetestType { Undone, NotOk, Always }
        public RetestType retestType;
        public int timeoutMs;
        public bool workIsVisible;
        public bool debugWhenTestFails;
        public int browserSizeX;
        public int browserSizeY;


        public Form1()
        {
            InitializeComponent();

            // コンボボックスのデフォルト選択
            comboBox1.SelectedIndex = 0;
            comboBox2.SelectedIndex = 0;
            this.retestType = RetestType.Undone;

            // Must run before the first Log call, because Log appends to logFilePath.
            InitializeLogger();
            Log("ログファイルを初期化完了");

            tr = new(this);

            Log("🌞初めに、仕様書のExcelファイルを選択してください");

            EnableButtonsForStop();

            // Change handlers fire only on later edits, so the starting control values are copied
            // into the fields here.
            this.engineName = this.comboBox1.Text;
            this.timeoutMs = (int)this.numericUpDown1.Value;
            this.workIsVisible = this.checkBox2.Checked;
            this.retestType = retestTypeIndexToEnum(this.comboBox2.SelectedIndex);
            this.debugWhenTestFails = this.checkBox3.Checked;
            this.browserSizeX = (int)this.numericUpDown2.Value;
            this.browserSizeY = (int)this.numericUpDown3.Value;
        }

        /// <summary>
        /// During a run only stop is enabled; start and the format check stay disabled.
        /// </summary>
        public void EnableButtonsForStart()
        {
            button1.Enabled = false;
            button4.Enabled = true;
            button5.Enabled = false;
        }

        public void EnableButtonsForStop()
        {
            button1.Enabled = true;
            button4.Enabled = false;
            button5.Enabled = true;
        }

        private async void button1_Click(object sender, EventArgs e)
        {
            EnableButtonsForStart();
            isRunning = true;
            if (checkBox1.Checked) this.TopMost = true;
            // The buttons and TopMost are restored only after RunTests returns, which includes the
            // case of a stop request.
            await tr.RunTests();
            this.TopMost = false;
            isRunning = false;
            EnableButtonsForStop();
        }

        private void button2_Click(object sender, EventArgs e)
        {
            var ofd = new OpenFileDialog
            {
                Filter = "Excelファイル (*.xlsx)|*.xlsx|すべてのファイル (*.*)|*.*",
                Title = "仕様書ファイルを選択してください"
            };

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                specFilePath = ofd.FileName;

                button2.Text = specFilePath;

                // An evidence folder set earlier, either derived here or picked with button3, is
                // kept when another spec is chosen. For example, C:\work\spec.xlsx gives
                // C:\work\spec.xlsx_エビデンス.
                if (this.evdFolderPath == null)
                {
                    this.evdFolderPath = Path.Combine(Path.GetDirectoryName(specFilePath), Path.GetFileName(specFilePath) + "_エビデンス");
                    this.button3.Text = this.evdFolderPath;

                }

                Log("🌞仕様書が選択されました。エビデンスフォルダも自動的に決定されましたが、ボタン押下で変更することも出来ます。問題無ければ[開始]ボタンからテストを実行して下さい。");
            }

        }

        private void button3_Click(object sender, EventArgs e)
        {
            using (var fbd = new FolderBrowserDialog())
            {
                fbd.Description = "エビデンスフォルダを選択してください";
                fbd.ShowNewFolderButton = true;

                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    this.evdFolderPath = fbd.SelectedPath;
                    this.button3.Text = this.evdFolderPath;
                }
            }

        }

        private void InitializeLogger()
        {
            // Logs go in a logs folder next to the executable. The file name carries the start
            // time to the second, so each launch normally gets its own file.
            string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
            if (!Directory.Exists(logDir))
            {
                Directory.CreateDirectory(logDir);
            }

            string timestamp = DateTime.Now.ToString("yyyyMMdd_HHmmss");
            logFilePath = Path.Combine(logDir, $"log_{timestamp}.txt");
        }

        public void Log(string message)
        {
            string timestamped = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {message}";

            // Log may be called from a non-UI thread; Invoke runs the textbox update on the UI
            // thread and waits for it to finish.
            if (textBoxLog.InvokeRequired)
            {
                textBoxLog.Invoke(new Action(() =>
                {
                    textBoxLog.AppendText(timestamped + Environment.NewLine);
                    // Moving the caret to the end and then scrolling keeps the newest line in
                    // view.
                    textBoxLog.SelectionStart = textBoxLog.Text.Length;
                    textBoxLog.ScrollToCaret();
                }));
            }
            else
            {
                textBoxLog.AppendText(timestamped + Environment.NewLine);
                textBoxLog.SelectionStart = textBoxLog.Text.Length;
                textBoxLog.ScrollToCaret();
            }

            // The file append runs on the calling thread, after the screen has been updated.
            File.AppendAllText(logFilePath, timestamped + Environment.NewLine);
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.engineName = this.comboBox1.Text;
        }

        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.retestType = retestTypeIndexToEnum(this.comboBox2.SelectedIndex);
        }

        /// <summary>
        /// Maps comboBox2's index to RetestType, so 1 becomes NotOk. Any other index, such as -1
        /// when nothing is selected, throws.
        /// </summary>
        private RetestType retestTypeIndexToEnum(int index)
        {
            switch (index)
            {
                case 0:
                    return RetestType.Undone;
                case 1:
                    return RetestType.NotOk;
                case 2:
                    return RetestType.Always;
                default:
                    throw new Exception("存在しない再テスト区分のインデックス");
            }
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // Outside a run, the checkbox only takes effect when the next run starts.
            if (this.isRunning) this.TopMost = this.checkBox1.Checked;
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }

        private void Form1_Shown(object sender, EventArgs e)
        {

        }

        private void button4_Click(object sender, EventArgs e)
        {
            tr.StopTests();
            // 開始ボタンは実行が終わってから(button1_Clickで)戻す
            button4.Enabled = false;
        }

        public void EnableResumeButton(bool isAvailable)
        {
            buttonResume.Enabled = isAvailable;
        }

        private void buttonResume_Click(object sender, EventArgs e)
        {
            // Completes the runner's pending task with true, which lets whatever awaits it
            // continue.
            tr.tcs.SetResult(true);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
        }

        private void numericUpDown1_ValueChanged_1(object sender, EventArgs e)
        {
            this.timeoutMs = (int)this.numericUpDown1.Value;
        }

        private void label1_Click(object sender, EventArgs e)
        {

        }

        private async void button5_Click(object sender, EventArgs e)
        {
            tr.CheckSpecFormat();
        }

        private void checkBox2_CheckedChanged_1(object sender, EventArgs e)
        {
            this.workIsVisible = this.checkBox2.Checked;
        }

        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            this.debugWhenTestFails = this.checkBox3.Checked;
        }

        private void numericUpDown2_ValueChanged(object sender, EventArgs e)
        {
            this.browserSizeX = (int)this.numericUpDown2.Value;
        }

        private void numericUpDown3_ValueChanged(object sender, EventArgs e)
        {
            this.browserSizeY = (int)this.numericUpDown3.Value;
        }

        private async void button6_Click(object sender, EventArgs e)
        {
            Log("確認用のブラウザを開いています");
            try
            {
                // Waits for the runner's Playwright setup, then opens a browser with the current
                // engine and size. Any failure is logged here rather than thrown.
                await tr.initPlaywrightTask;
                await tr.pww.OpenBrowserAsync("test", false, this.engineName, this.browserSizeX, this.browserSizeY);
                Log("確認用のブラウザを開きました");
            }
            catch (Exception ex)
            {
                Log("エラーが発生し、ブラウザを開けませんでした|" + ex.Message);
            }
        }

        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Closes the runner's Excel spec when the window closes.
            tr.excelSpec.Close();
        }
    }
}
