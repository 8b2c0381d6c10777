/*
 * Tests TestRunner's spec-format check against workbooks written by Spec. A valid workbook passes
 * and stays byte-identical, and each kind of bad step is reported with its row and case ID. A
 * missing sheet or a file that is not a workbook fails without blocking a later check, and a
 * locked file is still checked with a warning. Closing the wrapper releases sheet wrappers. Each
 * test gets its own form host and temporary folder, and Dispose removes both.
 */
using WebTesterPlaywright;
using Xunit;

public class CheckSpecFormatTests : IDisposable
{
    private readonly FormHost host = new FormHost();
    private readonly string dir = Spec.NewFolder();

    /// <summary>
    /// Text template keys used by the steps: name backs type(name), while an unknown key such as
    /// nosuchkey must be reported.
    /// </summary>
    private static readonly (string, string)[] Texts = { ("url", "file:///tmp/a.html"), ("name", "山田") };

    /// <summary>
    /// Sets the path on the form, then runs CheckSpecFormat on the UI thread through host.Ui and
    /// returns its verdict.
    /// </summary>
    private bool Check(string path)
    {
        host.Form.specFilePath = path;
        return host.Ui(() => host.Runner.CheckSpecFormat());
    }

    public void Dispose()
    {
        host.Dispose();
        Directory.Delete(dir, true);
    }

    [Fact]
    public void 正しい仕様書は問題なしと判定され_ブックは変わらない()
    {
        // The steps mix \r\n and \n line ends, and login reaches inner through a nested action, so
        // the check must accept both separators and nested actions.
        string path = Spec.Write(Path.Combine(dir, "ok.xlsx"), new[]
        {
            ("T1", "goto(url)\r\ntarget(\"#a\", \"OK\")\nclick()\ntype(name)\nwait(\"100\")\naction.login()", (string)null),
            ("T2", "waitVisible(\"#a\")\nwaitAttached(\"#a\")\nwaitExistsHtml(\"x\")\nurlIncludes(\"a\")\ndebug()", null),
        }, Texts, new[] { ("login", "action.inner()"), ("inner", "target(\"#user\")\ntype(name)") });
        // The raw bytes are compared after the check to show it never saves the workbook.
        byte[] before = File.ReadAllBytes(path);

        Assert.True(Check(path));

        Assert.EndsWith("仕様書のチェックが完了しました。問題はありません。", host.Log.TrimEnd());
        Assert.Equal(before, File.ReadAllBytes(path));
    }

    [Theory]
    [InlineData("click()\nclickk()", "存在しないステップ名が指定されました|clickk")]
    [InlineData("type(nosuchkey)", "テキストテンプレートに存在しないキー'nosuchkey'")]
    [InlineData("type(\"abc)", "文字列が閉じていない")]
    [InlineData("action.nothing()", "アクションテンプレートに存在しないアクション名が指定されています|nothing")]
    [InlineData("action.login()", "存在しないステップ名が指定されました|bad")]
    public void 誤りのあるステップは行とケースIDと理由とともに報告される(string steps, string reason)
    {
        // Row 1 is the header and T1 takes row 2, so T2 sits on row 3 in every reported message.
        // The action.login() case fails only inside inner's bad(), so errors in nested actions are
        // reported against the calling case.
        string path = Spec.Write(Path.Combine(dir, "ng.xlsx"),
            new[] { ("T1", "goto(url)", (string)null), ("T2", steps, null) }, Texts,
            new[] { ("login", "action.inner()"), ("inner", "click()\nbad()") });

        Assert.False(Check(path));

        Assert.Contains("仕様書に問題が見つかりました。3行目、ケースID=T2。|", host.Log);
        Assert.Contains(reason, host.Log);
    }

    [Fact]
    public void シートの欠けたブックやブックでないファイルはチェックを終え_次のチェックができる()
    {
        // Spec.Write leaves out the named sheet, so the check must name the missing action
        // template sheet.
        string noSheet = Spec.Write(Path.Combine(dir, "nosheet.xlsx"), new[] { ("T1", "click()", (string)null) }, without: "アクションテンプレート");
        Assert.False(Check(noSheet));
        Assert.Contains("シート「アクションテンプレート」が見つかりません。", host.Log);

        string notBook = Path.Combine(dir, "text.xlsx");
        // A text file under an .xlsx name makes opening fail, and that failure must end in the
        // generic error message rather than escape the check.
        File.WriteAllText(notBook, "これはブックではありません");
        Assert.False(Check(notBook));
        Assert.Contains("エラーが発生し、チェックを完了できませんでした。|", host.Log);

        // A fresh valid workbook passing afterwards shows that the failed opens left nothing
        // behind to block the next check.
        Assert.True(Check(Spec.Write(Path.Combine(dir, "ok.xlsx"), new[] { ("T1", "click()", (string)null) })));
    }

    [Fact]
    public void 読み取り専用で開かれたブックも注意を出してチェックされる()
    {
        string path = Spec.Write(Path.Combine(dir, "ro.xlsx"), new[] { ("T1", "click()", (string)null) });

        // 他のプログラムが開いたままのファイルは書き込めない
        using (new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            // The open handle shares only reading, so the workbook cannot be written and opens
            // read-only. The check still passes but logs a warning.
            Assert.True(Check(path));
        }

        Assert.Contains("エクセルが読み取り専用で開かれました。実際のテスト開始時は", host.Log);
        Assert.Contains("仕様書のチェックが完了しました。問題はありません。", host.Log);
    }

    [Fact]
    public void 閉じるときには開いていたシートへの参照が放されている()
    {
        var excel = new ExcelWrapper();
        string path = Spec.Write(Path.Combine(dir, "close.xlsx"), new[] { ("T1", "click()", (string)null) });
        // Monoはスタックを保守的に走査するため、シートに触れるのは終わるスレッドの中だけにする
        WeakReference sheet = null;
        // The sheet is taken by reflection from the private Sheets dictionary under the key ケース,
        // and only a WeakReference leaves the thread.
        var open = new Thread(() =>
        {
            excel.Open(path, false);
            var sheets = (System.Collections.IDictionary)typeof(ExcelWrapper).GetProperty("Sheets").GetValue(excel);
            sheet = new WeakReference(sheets["ケース"]);
        });
        open.Start();
        open.Join();

        // The test forces no collection itself, so the assertion below depends on Close doing it.
        excel.Close();

        // Close の中の回収で、辞書に残したシートのラッパーも片付けられている
        Assert.False(sheet.IsAlive);
    }
}
