using Xunit;

public class StartTests
{
    [Fact]
    public void 起動するとログ欄とログファイルに初期化の完了が記録される()
    {
        using var host = new FormHost();

        Assert.Contains("ログファイルを初期化完了", host.Log);
        Assert.Equal("開始", host.Find("button1").Text);
        string logDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs");
        string newest = Directory.GetFiles(logDir, "log_*.txt").OrderBy(File.GetLastWriteTime).Last();
        string file = File.ReadAllText(newest);
        Assert.Contains("ログファイルを初期化完了", file);
        Assert.Contains("Playwrightの初期化が完了しました", file);
    }
}
