/*
 * Runs whole suites through the form against a local HTML page and checks what lands in the
 * workbook and the evidence folder. Each test writes spec.xlsx with the login and send action
 * templates, presses Start through FormHost, and reads columns C to E back with Spec.Row. The
 * tests cover results per step kind, retest filtering, stopping, debug pauses with resume,
 * read-only workbooks and the trial browser.
 */
using WebTesterPlaywright;
using Xunit;

public class RunTestsTests : IDisposable
{
    private readonly FormHost host = new FormHost();
    private readonly string dir = Spec.NewFolder();
    private readonly string evd;
    private readonly (string, string)[] texts;

    /// <summary>
    /// The page has an input #user, a button whose click shows #done, and a #hidden element that
    /// stays hidden. Its file URI becomes the url text template.
    /// </summary>
    public RunTestsTests()
    {
        evd = Path.Combine(dir, "evd");
        string page = Path.Combine(dir, "page.html");
        File.WriteAllText(page, "<html><body><input id='user'><button onclick=\"document.getElementById('done').style.display='block'\">送信</button>"
            + "<div id='done' style='display:none'>完了しました</div><div id='hidden' style='display:none'></div></body></html>");
        texts = new[] { ("url", new Uri(page).AbsoluteUri), ("name", "山田") };
    }

    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Every call overwrites the same spec.xlsx. login types name into #user and then runs send,
    /// which targets the button with the text argument 送. and clicks it.
    /// </summary>
    private string Write(params (string id, string steps, string result)[] cases) =>
        Spec.Write(Path.Combine(dir, "spec.xlsx"), cases, texts,
            new[] { ("login", "target(\"#user\")\ntype(name)\naction.send()"), ("send", "target(\"button\", \"送.\")\nclick()") });

    [Fact]
    public void 全ケースを実行し_結果をブックへ書き戻し_エビデンスを残す()
    {
        // T1 takes every wait kind down the success path, and T2 to T6 each fail one check within
        // the 1000 ms timeout. T7 types with nothing targeted and T8 calls an unknown action; both
        // are expected as ERROR rather than NG.
        string path = Write(
            ("T1", "goto(url)\naction.login()\nwaitVisible(\"#done\")\nwaitAttached(\"#hidden\")\nwaitExistsHtml(\"完了しました\")\nurlIncludes(\"page.html\")\nwait(\"10\")", null),
            ("T2", "goto(url)\ntarget(\"#missing\")", null),
            ("T3", "goto(url)\nwaitVisible(\"#hidden\")", null),
            ("T4", "goto(url)\nwaitAttached(\"#missing\")", null),
            ("T5", "goto(url)\nwaitExistsHtml(\"ありません\")", null),
            ("T6", "goto(url)\nurlIncludes(\"other\")", null),
            ("T7", "goto(url)\ntype(name)", null),
            ("T8", "goto(url)\naction.nothing()", null));

        host.Start(path, evd);

        // Rows 2 to 9 hold T1 to T8, and each array is date, result and remarks.
        string[][] rows = Enumerable.Range(2, 8).Select(r => Spec.Row(path, r)).ToArray();
        // Every case, passed or failed, must get a parseable date.
        Assert.All(rows, row => Assert.True(DateTime.TryParse(row[0], out _), row[0]));
        Assert.Equal(new[] { "OK", "NG", "NG", "NG", "NG", "NG", "ERROR", "ERROR" }, rows.Select(r => r[1]));
        Assert.Equal("", rows[0][2]);
        Assert.StartsWith("ターゲット要素が1000ms以内に見つかりませんでした。", rows[1][2]);
        Assert.Equal("要素が1000ms以内に見つかりませんでした。", rows[2][2]);
        Assert.Equal("要素が1000ms以内に見つかりませんでした。", rows[3][2]);
        Assert.Equal("文字列「ありません」が1000ms以内に見つかりませんでした。", rows[4][2]);
        Assert.StartsWith("URL内に文字列が見つかりません|", rows[5][2]);
        Assert.Equal("要素が選択されていません", rows[6][2]);
        Assert.Contains("存在しないアクションテンプレートのキー|nothing", rows[7][2]);

        // One evidence folder per case; sorted by name, the first ends with _T1.
        string[] folders = Directory.GetDirectories(evd).OrderBy(f => f).ToArray();
        Assert.Equal(8, folders.Length);
        Assert.EndsWith("_T1", folders[0]);
        Assert.Contains(Directory.GetFiles(folders[0]), f => f.EndsWith("文字を入力しました.png"));
        // T2's failure leaves exactly one .txt file, holding the page HTML.
        string html = Directory.GetFiles(folders[1], "*.txt").Single();
        Assert.Contains("id=\"user\"", File.ReadAllText(html));
        Assert.False(host.ExcelIsOpen);
    }

    [Theory]
    [InlineData(Form1.RetestType.Undone, "T1")]
    [InlineData(Form1.RetestType.NotOk, "T1 T3")]
    [InlineData(Form1.RetestType.Always, "T1 T2 T3")]
    public void 再テスト区分に合うケースだけが実行される(Form1.RetestType retestType, string expected)
    {
        // T1 has no prior result, T2 is OK and T3 is NG. So Undone runs only T1, NotOk adds T3,
        // and Always runs all three.
        string path = Write(("T1", "wait(\"1\")", null), ("T2", "wait(\"1\")", "OK"), ("T3", "wait(\"1\")", "NG"));
        host.Form.retestType = retestType;

        host.Start(path, evd);

        // A case counts as run once its date cell in column C is no longer empty; case i sits on
        // row i+2.
        var ran = new[] { "T1", "T2", "T3" }.Where((id, i) => Spec.Row(path, i + 2)[0] != "");
        Assert.Equal(expected, string.Join(" ", ran));
    }

    [Fact]
    public void 実行中の形式チェックは効かず_停止を押すと次のケースの前で止まり_Excelが閉じられる()
    {
        // T1 waits 1.5 s so that the buttons can be pressed while it runs; T2 and T3 must then
        // never start.
        string path = Write(("T1", "wait(\"1500\")", null), ("T2", "wait(\"1\")", null), ("T3", "wait(\"1\")", null));

        host.Start(path, evd, untilEnd: false);
        host.WaitForLog("ステップを実行|wait(\"1500\")");
        // button5 is pressed mid-run and, per the test name, must have no effect; button4 then
        // asks for the stop.
        host.Click("button5");
        host.Click("button4");
        host.WaitForLog("仕様書のエクセルを閉じました");

        Assert.Contains("停止ボタンが押されました。テストを中断します。", host.Log);
        // The stop takes effect before the next case, so T1 still finishes OK and T2 gets no
        // result.
        Assert.Equal("OK", Spec.Row(path, 2)[1]);
        Assert.Equal("", Spec.Row(path, 3)[1]);
        Assert.False(host.ExcelIsOpen);
    }

    [Fact]
    public void デバッグで止まったケースは再開ボタンで続きが実行される()
    {
        // T1 pauses at debug(). T2 fails and, because debugWhenTestFails is set, pauses too. T3
        // runs without pausing.
        string path = Write(("T1", "goto(url)\ndebug()\ntarget(\"#user\")", null), ("T2", "goto(url)\ntarget(\"#missing\")", null), ("T3", "wait(\"1\")", null));
        host.Form.debugWhenTestFails = true;

        host.Start(path, evd, untilEnd: false);
        // T1はdebug()で、T2はNGで止まる。NGの結果は止まる前に保存されている
        foreach (var (row, saved) in new[] { (2, ""), (3, "NG") })
        {
            host.WaitForLog("デバッグモードに入りました。", 60000);
            Assert.True(host.Ui(() => host.Find("buttonResume").Enabled));
            // 止まっている間はブラウザが開いたまま
            Assert.Contains("main", host.Runner.pww.browsers.Keys);
            Assert.Equal(saved, Spec.Row(path, row)[1]);
            host.Click("buttonResume");
            host.WaitForLog("デバッグを終了し、テストを再開します。");
            // Clearing the log makes the next pass wait for a new debug message instead of
            // matching the previous one.
            host.Ui(() => { host.Find("textBoxLog").Text = ""; return 0; });
        }
        host.WaitForLog("仕様書のエクセルを閉じました", 60000);

        // After resuming, T1 finishes its remaining target step OK, T2 keeps NG and T3 runs OK.
        Assert.Equal(new[] { "OK", "NG", "OK" }, new[] { 2, 3, 4 }.Select(r => Spec.Row(path, r)[1]));
        // Resume must be disabled again once the run has ended.
        Assert.False(host.Ui(() => host.Find("buttonResume").Enabled));
    }

    [Fact]
    public void 読み取り専用のブックでは実行せず_ファイルも変えない()
    {
        string path = Write(("T1", "wait(\"1\")", null));
        byte[] before = File.ReadAllBytes(path);

        // The handle shares only reading, so the workbook opens read-only and the run must abort
        // before any case starts.
        using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            host.Start(path, evd, untilEnd: false);
            host.WaitForLog("エクセルが読み取り専用で開かれました。処理を中止します。");
        }

        Assert.False(host.ExcelIsOpen);
        Assert.DoesNotContain("テストケース開始", host.Log);
        Assert.Equal(before, File.ReadAllBytes(path));
    }

    [Fact]
    public void お試し起動で確認用のブラウザが開く()
    {
        // button6 opens a browser stored under the key test, which must then be connected.
        host.Click("button6");

        host.WaitForLog("確認用のブラウザを開きました");
        Assert.True(host.Runner.pww.browsers["test"].browser.IsConnected);
    }
}
