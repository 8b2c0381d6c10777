/*
 * Covers form start-up: logging to the log box and to the newest logs/log_*.txt file, pressing
 * Start before Playwright has finished initializing, and a Playwright that cannot start.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void 起動するとログ欄とログファイルに初期化の完了が記録される()
    {
        using var host = new FormHost();

        Assert.Contains("ログファイルを初期化完了", host.Log);
        Assert.Equal("開始", host.Find("button1").Text);
        // Log files are looked for under logs in the application base directory; the newest by
        // write time belongs to this start.
        string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
        string newest = Directory.GetFiles(logDir, "log_*.txt").OrderBy(File.GetLastWriteTime).Last();
        string file = File.ReadAllText(newest);
        Assert.Contains("ログファイルを初期化完了", file);
        Assert.Contains("Playwrightの初期化が完了しました", file);
    }

    [Fact]
    public void 起動直後に開始を押しても_Playwrightの初期化を待ってケースを実行する()
    {
        string dir = Spec.NewFolder();
        string path = Spec.Write(Path.Combine(dir, "spec.xlsx"), new[] { ("T1", "wait(\"1\")", (string)null) });
        // Not waiting for Playwright lets Start be pressed at once, and the case must still run
        // and end OK.
        using (var host = new FormHost(waitForPlaywright: false))
        {
            host.Start(path, Path.Combine(dir, "evd"));
        }

        Assert.Equal("OK", Spec.Row(path, 2)[1]);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void Playwrightを開けないときは起動時にログへ残し_開始とお試し起動はエラーを報告する()
    {
        string dir = Spec.NewFolder();
        string path = Spec.Write(Path.Combine(dir, "spec.xlsx"), new[] { ("T1", "wait(\"1\")", (string)null) });
        // ドライバの無いフォルダを指すと、Playwright.CreateAsync が失敗する
        Environment.SetEnvironmentVariable("PLAYWRIGHT_DRIVER_SEARCH_PATH", dir);
        try
        {
            using var host = new FormHost(waitForPlaywright: false);
            host.WaitForLog("Playwrightの初期化に失敗しました|");

            // Start still waits for the Excel-closed log line, so the fatal path must close the
            // workbook too.
            host.Start(path, Path.Combine(dir, "evd"));
            host.Click("button6");
            host.WaitForLog("エラーが発生し、ブラウザを開けませんでした|");

            Assert.Contains("テスト実行中に致命的なエラーが発生しました。処理を終了します|", host.Log);
            // The fatal error leaves T1 without a result.
            Assert.Equal("", Spec.Row(path, 2)[1]);
        }
        finally
        {
            Environment.SetEnvironmentVariable("PLAYWRIGHT_DRIVER_SEARCH_PATH", null);
            Directory.Delete(dir, true);
        }
    }
}
