/*
 * Runs Form1 on one shared STA message-loop thread for all tests and drives it from the test
 * thread. Control access goes through Invoke, and the host waits for asynchronous work by polling
 * the log text. Test parallelization is off for the assembly because every host shares that
 * thread. Private members of Form1 and ExcelWrapper are reached by reflection. Dispose closes the
 * form first and then disposes the Playwright wrapper.
 */
using System.Reflection;
using WebTesterPlaywright;

// テスト全体で1つのUIスレッドを順番に使うため、並列実行はしません
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// プログラムと同じように、STAスレッドのメッセージループでForm1を動かします。
/// MonoのWinFormsは非同期の続きを最初のUIスレッドへ送るため、UIスレッドはテスト全体で1つです。
/// </summary>
public sealed class FormHost : IDisposable
{
    private static readonly Control UiThread = StartUiThread();

    /// <summary>
    /// A hidden Control is created on the new thread, so its handle belongs to that thread and
    /// later Invoke calls run there. ready is set before Application.Run. The loop has no main
    /// form, so it runs until the process ends, and IsBackground lets the process exit.
    /// </summary>
    private static Control StartUiThread()
    {
        Control control = null;
        var ready = new ManualResetEventSlim();
        var thread = new Thread(() =>
        {
            control = new Control();
            control.CreateControl();
            ready.Set();
            Application.Run();
        }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        ready.Wait();
        return control;
    }

    public Form1 Form { get; }

    /// <param name="waitForPlaywright">falseのときはPlaywrightの初期化を待たずに返ります</param>
    public FormHost(bool waitForPlaywright = true)
    {
        Form = (Form1)UiThread.Invoke(new Func<Form1>(() =>
        {
            var form = new Form1();
            form.Show();
            return form;
        }));
        // Skipping this wait lets a test press Start before Playwright is ready.
        if (waitForPlaywright) WaitForLog("Playwrightの初期化が完了しました");
    }

    /// <summary>
    /// Reads the private tr field of the form by reflection on every access; the value is not
    /// cached.
    /// </summary>
    internal TestRunner Runner => (TestRunner)typeof(Form1).GetField("tr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

    /// <summary>
    /// True while ExcelWrapper's application field is non-null, which the tests treat as the
    /// workbook still being open.
    /// </summary>
    public bool ExcelIsOpen => typeof(ExcelWrapper).GetField("application").GetValue(Runner.excelSpec) != null;

    /// <summary>
    /// Invoke blocks until func has run on the UI thread and hands back its result.
    /// </summary>
    public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

    public Control Find(string name) => Ui(() => Form.Controls.Find(name, true)[0]);

    public string Log => Ui(() => Find("textBoxLog").Text);

    /// <summary>
    /// Returns 0 only so that the click fits Ui's Func signature.
    /// </summary>
    public void Click(string button) => Ui(() => { ((Button)Find(button)).PerformClick(); return 0; });

    /// <summary>[開始]を押し、実行の終わりにExcelが閉じられるまで待ちます</summary>
    public void Start(string specFilePath, string evdFolderPath, bool untilEnd = true)
    {
        Form.specFilePath = specFilePath;
        Form.evdFolderPath = evdFolderPath;
        Form.workIsVisible = false;
        // A 1000 ms timeout keeps failing waits short; the run tests expect messages that name
        // 1000ms.
        Form.timeoutMs = 1000;
        Click("button1");
        if (untilEnd) WaitForLog("仕様書のエクセルを閉じました", 120000);
    }

    /// <summary>
    /// Polls every 50 ms, and each read crosses to the UI thread. On timeout it throws with the
    /// whole log included.
    /// </summary>
    public void WaitForLog(string text, int timeoutMs = 30000)
    {
        var end = DateTime.Now.AddMilliseconds(timeoutMs);
        while (!Log.Contains(text))
        {
            if (DateTime.Now > end) throw new TimeoutException("ログに現れません: " + text + "\n" + Log);
            Thread.Sleep(50);
        }
    }

    public void Dispose()
    {
        Form.Invoke(new Action(Form.Close));
        // Playwright is disposed after the form closes, and the test thread blocks until that
        // finishes.
        Runner.pww.DisposeAsync().AsTask().Wait();
    }
}
