using System.Reflection;
using WebTesterPlaywright;

// テスト全体で1つのUIスレッドを順番に使うため、並列実行はしません
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// プログラムと同じように、STAスレッドのメッセージループでForm1を動かします
/// </summary>
public sealed class FormHost : IDisposable
{
    public Form1 Form { get; private set; }
    private readonly Thread thread;

    public FormHost()
    {
        var shown = new ManualResetEventSlim();
        thread = new Thread(() =>
        {
            Form = new Form1();
            Form.Shown += (s, e) => shown.Set();
            Application.Run(Form);
        });
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
        shown.Wait();
        WaitForLog("Playwrightの初期化が完了しました");
    }

    internal TestRunner Runner => (TestRunner)typeof(Form1).GetField("tr", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

    public T Ui<T>(Func<T> func) => (T)Form.Invoke(func);

    public Control Find(string name) => Ui(() => Form.Controls.Find(name, true)[0]);

    public string Log => Ui(() => Find("textBoxLog").Text);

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
        thread.Join();
    }
}
