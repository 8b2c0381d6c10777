/*
 * Writes spec workbooks with ClosedXML for the tests and reads result cells back. Write builds
 * three sheets, ケース, テキストテンプレート and アクションテンプレート, each with a header in row 1 and data from row 2.
 * It can leave one sheet out by name so a test can cover a missing sheet.
 */
using ClosedXML.Excel;

/// <summary>
/// テストが使う仕様書(.xlsx)を書き出します
/// </summary>
public static class Spec
{
    public static string NewFolder()
    {
        // A GUID name gives each test its own folder; callers delete it when done.
        string dir = Path.Combine(Path.GetTempPath(), "wtp_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>ケースは (ID, 手順, 結果) で、without に名前を渡したシートは作りません</summary>
    public static string Write(string path, (string id, string steps, string result)[] cases,
        (string, string)[] texts = null, (string, string)[] actions = null, string without = null)
    {
        using var book = new XLWorkbook();
        // A sheet whose name equals without is skipped, and a null without matches no sheet.
        void Sheet(string name, string[] header, string[][] rows)
        {
            if (name == without) return;
            var sheet = book.AddWorksheet(name);
            for (int c = 0; c < header.Length; c++) sheet.Cell(1, c + 1).Value = header[c];
            for (int r = 0; r < rows.Length; r++)
                for (int c = 0; c < rows[r].Length; c++) sheet.Cell(r + 2, c + 1).Value = rows[r][c];
        }
        // Case rows fill columns A to D with ID, steps, an empty date and the prior result,
        // storing null as empty; column E stays blank.
        Sheet("ケース", new[] { "ID", "手順", "日時", "結果", "備考" }, cases.Select(k => new[] { k.id, k.steps, "", k.result ?? "" }).ToArray());
        // Null texts or actions give a sheet that holds only its header.
        Sheet("テキストテンプレート", new[] { "キー", "テキスト" }, (texts ?? new (string, string)[0]).Select(t => new[] { t.Item1, t.Item2 }).ToArray());
        Sheet("アクションテンプレート", new[] { "名前", "手順" }, (actions ?? new (string, string)[0]).Select(a => new[] { a.Item1, a.Item2 }).ToArray());
        book.SaveAs(path);
        return path;
    }

    /// <summary>ケースシートの行(2行目から)の C〜E 列</summary>
    public static string[] Row(string path, int row)
    {
        // Reads the file anew on each call, so it sees what the program last saved.
        using var book = new XLWorkbook(path);
        var sheet = book.Worksheet("ケース");
        // GetString gives an empty string for blank cells, so untouched results compare equal to
        // "".
        return new[] { 3, 4, 5 }.Select(c => sheet.Cell(row, c).GetString()).ToArray();
    }
}
