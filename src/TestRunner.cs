/*
 * Runs browser tests that are written in an Excel workbook and writes each case's result back into
 * it. RunTests reads the case, text-template and action-template sheets, then handles one case row
 * at a time: it opens a fresh Playwright browser, runs the row's action through ExecuteAction and
 * ExecuteStep, records the date, label and detail, and closes the browser. An action is a list of
 * steps separated by line breaks, and a step of the form action.name() expands into a template
 * from the action sheet. CheckSpecFormat walks the same sheets without a browser, using
 * CheckAction and CheckStep. Both paths share the template dictionaries, the parser and
 * nestedActionKeys, which catches a template that refers back to itself. Evidence files are
 * written to the current case's folder, and Debug pauses a run until tcs receives a result.
 */
using System.Text.RegularExpressions;
using Microsoft.Playwright;
using WebTesterPlaywright;
using Excel = Microsoft.Office.Interop.Excel;

/// <summary>
/// テスト実行に関わる処理です。
/// </summary>
internal class TestRunner
{
    /// <summary>
    /// PlaywrightオブジェクトをラップしたPlaywrightWrapperクラスのインスタンス
    /// </summary>
    public PlaywrightWrapper pww = new PlaywrightWrapper();

    /// <summary>
    /// ExcelオブジェクトをラップしたExcelWrapperクラスのインスタンス
    /// </summary>
    public ExcelWrapper excelSpec = new ExcelWrapper();

    /// <summary>
    /// テキストテンプレートの辞書
    /// </summary>
    private Dictionary<string, string> textTemplates = new Dictionary<string, string>();

    /// <summary>
    /// アクションテンプレートの辞書
    /// </summary>
    private Dictionary<string, string> actionTemplates = new Dictionary<string, string>();

    /// <summary>
    /// 展開中(ネストの途中)のアクションテンプレート名
    /// </summary>
    private HashSet<string> nestedActionKeys = new HashSet<string>();

    /// <summary>
    /// ターゲット要素が未定のエラー結果
    /// </summary>
    private StepResult stepResultLocatorIsNull = new StepResult("ERROR", "要素が選択されていません");

    /// <summary>
    /// 現在(直近側)のロケータオブジェクト
    /// </summary>
    private ILocator? currentLocator;

    /// <summary>
    /// Formクラスのインスタンスへの参照
    /// </summary>
    private Form1 form;

    /// <summary>
    /// ステップの解釈を行うオブジェクト
    /// </summary>
    private StepParser stepParser;

    /// <summary>
    /// エビデンスのサブフォルダへのパス
    /// </summary>
    private string currentEvdSubFolderPath;

    /// <summary>
    /// テスト停止リクエストの有無
    /// </summary>
    private bool needStop = false;

    // デバッグの実装について
    // 　TestRunnerクラスは、Form1クラスと同時に実行されますが、
    // 　テストとデバッグは同時に行われないため、TCSをクラス変数として持っておき、
    // 　デバッグから戻る際には、クラス変数を参照・更新して再開することとします。

    /// <summary>
    /// デバッグからの結果を受けるTCS
    /// </summary>
    public TaskCompletionSource<bool>? tcs = null;

    /// <summary>
    /// Playwrightの初期化のタスク(ブラウザを開く前に完了を待ちます)
    /// </summary>
    public Task initPlaywrightTask;

    /// <summary>
    /// TestRunnerクラスのコンストラクタ
    /// </summary>
    /// <param name="form">Formクラスのインスタンスへの参照</param>
    public TestRunner(Form1 form)
    {
        // The constructor returns before Playwright has finished opening; browsers are opened only
        // after initPlaywrightTask completes.
        this.form = form;
        initPlaywrightTask = InitPlaywrightWithLog();
    }

    /// <summary>
    /// Playwrightを初期化し、ログへの書き込みも行います
    /// <br />
    /// 例外はスローしません
    /// </summary>
    private async Task InitPlaywrightWithLog()
    {
        // Runs in the background from the constructor. Its log lines can therefore appear after
        // the form's own startup messages.
        form.Log("Playwrightを初期化しています");
        try
        {
            // Any failure is caught below, so awaiting initPlaywrightTask never throws. Because of
            // that, RunTests can await it before every case without a try block of its own.
            await pww.OpenAsync();
            form.Log("Playwrightの初期化が完了しました");
        }
        catch (Exception ex)
        {
            // 失敗はログに残し、ブラウザを開く時に「初期化が未完了」のエラーとして扱われる
            form.Log("Playwrightの初期化に失敗しました|" + ex.Message);
        }
    }

    /// <summary>
    /// アクションの文法の妥当性をチェックする私設メソッドです
    /// </summary>
    /// <param name="action">チェックするアクション</param>
    /// <returns>
    /// アクション内に記述されているステップ(1つでも可)のチェック結果を返します。
    /// </returns>
    private CheckActionResult CheckAction(string action)
    {
        // The result starts as OK and is replaced only by the first failing step. An action with
        // no non-empty lines therefore checks as OK.
        CheckActionResult result = new CheckActionResult("OK");

        // Splitting on both CR and LF with RemoveEmptyEntries means a CRLF ending adds no empty
        // step. For example, "a\r\nb" gives the two steps "a" and "b".
        string[] steps = action.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        foreach (string step in steps)
        {
            CheckStepResult stepResult = CheckStep(step.Trim());

            // Checking stops at the first step that is not OK, so only the first problem in an
            // action is reported.
            if (stepResult.Label != "OK")
            {
                result = new CheckActionResult(stepResult.Label, stepResult.Detail);
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// 文法の妥当性をチェックする私設メソッドです
    /// </summary>
    /// <param name="step">チェックするステップ</param>
    /// <returns>
    /// OK=自分自身を呼び出してチェックを続ける、NG=エラー
    /// </returns>
    private CheckStepResult CheckStep(string step)
    {
        CheckStepResult? result = null;

        // A template reference is recognised only by this prefix. The prefix is tested on the
        // already trimmed step.
        if (step.StartsWith("action."))
        {
            // ネストして定義されたアクションを指す場合は、ネストした先のアクションのステップを(再起的に)チェックする

            // action.xxxx() → xxxxのみを取り出す
            string actionKey = step.Substring("action.".Length).Replace("()", "");

            // Keys are the column-1 texts of the action-template sheet, and matching is exact and
            // case-sensitive. For example, "action.Login()" does not find a key named "login".
            if (actionTemplates.ContainsKey(actionKey))
            {
                // The template text is checked with CheckAction in the same way as a case's own
                // steps. A template can therefore contain further action.xxx() references, checked
                // depth-first.
                string actionText = actionTemplates[actionKey];

                // 展開中のアクションを再び指す(循環している)場合は、無限に再帰しないようNGとする
                if (nestedActionKeys.Add(actionKey) == false)
                {
                    // Add fails only when the key is already on the current expansion path.
                    // Example: template A contains action.B() and B contains action.A(). Checking
                    // A adds A, then adds B, and the attempt to add A again fails.
                    return new CheckStepResult("NG", "アクションテンプレートが循環して参照されています|" + actionKey);
                }
                CheckActionResult actionResult = CheckAction(actionText);
                // The key is removed after its own check returns. Without this, a template used
                // twice in sequence (not nested) would be reported as circular the second time.
                nestedActionKeys.Remove(actionKey);
                result = new CheckStepResult(actionResult.Label, actionResult.Detail);
            }
            else
            {
                // An unknown template name makes the whole action NG here. At run time the same
                // case throws in ExecuteStep instead.
                result = new CheckStepResult("NG", "アクションテンプレートに存在しないアクション名が指定されています|" + actionKey);
            }
        }
        else
        {
            // 通常のステップを指す場合

            // StepParserを使ってステップを解析し、ActionNameとArgumentsを取得する
            StepParser.ParsedStep parsedStep;
            try
            {
                // The parser is built from the text templates in CheckSpecFormat before any step
                // is checked. The parser's exception message becomes the detail after the "|".
                parsedStep = stepParser.ParseStep(step);
            }
            catch (Exception ex)
            {
                return new CheckStepResult("NG", "ステップの構文に誤りがあります|" + ex.Message);
            }

            string action = parsedStep.ActionName;
            List<string> args = parsedStep.Arguments;

            // 定義されているステップの書式に合致するかどうかチェックする
            if (new List<string>() { "target", "click", "type", "wait","waitVisible","waitAttached","waitExistsHtml","urlIncludes" ,"debug","goto" }.Contains(action) == false)
            {
                // This list must name the same steps as the branches in ExecuteStep. A step added
                // to only one of them either fails the check or fails at run time with
                // "未定義のアクション".
                return new CheckStepResult("NG", "存在しないステップ名が指定されました|" + action);
            }
            else
            {
                return new CheckStepResult("OK");
            }
        }
        // Reached only on the template branch. The ordinary-step branch returns directly.
        return result;
    }

    /// <summary>
    /// 現在開かれているページをPlaywrightで保持するプロパティです
    /// </summary>
    public IPage? page { get; private set; }
    
    /// <summary>
    /// 現在開かれているブラウザをPlaywrightで保持するプロパティです
    /// </summary>
    public IBrowser? browser { get; private set; }

    /// <summary>
    /// テストの実行停止をリクエストする処理です
    /// </summary>
    public void StopTests()
    {
        // The flag is read only between case rows in RunTests. A case that is already running
        // finishes, and debugging continues, before the stop takes effect.
        needStop = true;
    }

    /// <summary>
    /// テストケースを全実行する処理の本体です
    /// <br />
    /// 例外はスローしません
    /// </summary>
    public async Task RunTests()
    {
        try
        {
            form.Log("テストを開始します。");

            // ■ルートフォルダの有無を確認する
            form.Log("エビデンスのルートフォルダを確認します");
            // Creates the evidence root on first use so that each case's subfolder can be created
            // under it.
            if (System.IO.Directory.Exists(form.evdFolderPath) == false)
            {
                System.IO.Directory.CreateDirectory(form.evdFolderPath);
                form.Log("エビデンスのルートフォルダが作成されました" + "|" + form.evdFolderPath);
            }

            // ■仕様書のExcelを開き、シートへの参照を取る
            form.Log("仕様書のエクセルを開いています");
            // The second argument controls whether Excel is visible, and the same setting decides
            // below whether the browser is headless.
            excelSpec.Open(form.specFilePath, form.workIsVisible);
            excelSpec.application.Caption = "★WebTest用 Excel[仕様書]★(" + form.specFilePath + ")";
            // Results are saved back to this workbook after every case. A read-only copy could not
            // be saved, so the run is abandoned before any case starts.
            if (excelSpec.workbook.ReadOnly == true)
            {
                form.Log("エクセルが読み取り専用で開かれました。処理を中止します。");
                form.Log("🌞前回実行時のエクセルが開いたままになっていませんか？それらを閉じた上で再実行をお試しください。");
                excelSpec.Close();
                return;
            }

            // These sheet names are the same three that CheckSpecFormat requires. If a sheet is
            // missing here, the failure lands in the outer catch, which logs the error and closes
            // Excel.
            Excel.Worksheet sheetCases = excelSpec.Sheets["ケース"];
            Excel.Worksheet sheetTextTemplates = excelSpec.Sheets["テキストテンプレート"];
            Excel.Worksheet sheetActionTemplates = excelSpec.Sheets["アクションテンプレート"];

            // ■テキストテンプレートのシートからデータ(辞書型)を取り出しておく
            textTemplates = WorksheetToDictionary(sheetTextTemplates);
            // The templates are reloaded for every run, so edits made to the workbook since the
            // last check take effect.
            actionTemplates = WorksheetToDictionary(sheetActionTemplates);
            stepParser = new StepParser(textTemplates); // ★StepParser用にテキストテンプレート情報を渡しておく

            form.Log("仕様書の先頭からテストケースを開始します。");

            // ■ケースの開始(2行目から)
            int row = 2;

#pragma warning disable CS8600, CS8602

            // Row 1 holds headers. The loop ends at the first row whose column 1 is empty, so rows
            // below a gap are never run.
            while (string.IsNullOrEmpty(sheetCases.Cells[row, 1].Text) == false)
            {
                // ■停止リクエストの確認
                if (needStop)
                {
                    form.Log("停止ボタンが押されました。テストを中断します。");
                    // The flag is reset so that a later RunTests call does not stop at once.
                    needStop = false;
                    break;
                }

                // The Text of a cell is its displayed text. A numeric ID therefore arrives as it
                // is shown in the sheet.
                string testCaseId = sheetCases.Cells[row, 1].Text; // No列
                string testAction = sheetCases.Cells[row, 2].Text; // 手順列
                // 3列目は日時
                string testClosingCode = sheetCases.Cells[row, 4].Text; // 4列目はOK/NG/ERRORのクロージングコード
                // 5列目は備考

                // ■行の値が空であることを確認する
                if (string.IsNullOrEmpty(testCaseId))
                {
                    form.Log("IDが空欄です。テストの終了とみなします。");
                    break;
                }

                if (string.IsNullOrEmpty(testAction))
                {
                    form.Log("手順が空欄です。テストの終了とみなします。");
                    break;
                }

                // Which cases run depends on the retest setting. Undone runs only rows with no
                // code in column 4, NotOk runs any row not marked "OK", and Always runs every row.
                form.Log(("テストケース開始" + "|" + testCaseId));

                // ■テストの実行
                // 実行状態に応じて再試行を考慮し、テスト続行の要否を判定する

                if ((form.retestType == Form1.RetestType.Undone && string.IsNullOrEmpty(testClosingCode))
                    || (form.retestType == Form1.RetestType.NotOk && testClosingCode != "OK")
                    || (form.retestType == Form1.RetestType.Always))
                {
#pragma warning restore CS8600,CS8602

                    // ■ケース単位の処理の開始

                    // エビデンスのサブフォルダを作成する
                    string currentTimeStampString = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
                    // The case folder name is a millisecond timestamp plus the case ID, for
                    // example "20240101_093000_123_T-01". Running the same ID again gets a new
                    // folder, and CreateEvidence and its siblings write into whichever folder was
                    // set last.
                    currentEvdSubFolderPath = Path.Combine(form.evdFolderPath, currentTimeStampString + "_" + testCaseId);

                    if (Directory.Exists(currentEvdSubFolderPath) == false)
                    {
                        Directory.CreateDirectory(currentEvdSubFolderPath);
                        form.Log("エビデンスのサブフォルダが作成されました" + "|" + currentEvdSubFolderPath);
                    }

                    // ■ブラウザを開く
                    {
                        form.Log("ブラウザ(" + form.engineName + ")を開いています");
                        // After the first completion, this await returns immediately. If
                        // initialisation failed, the exception is not seen here; the failure shows
                        // up in OpenBrowserAsync, which the outer catch turns into a fatal error
                        // for the whole run.
                        await initPlaywrightTask;
                        // The browser is registered under the key "main". It is opened at the
                        // start of each case and closed at its end, so cases do not share pages,
                        // cookies or a locator.
                        await pww.OpenBrowserAsync("main", !form.workIsVisible, form.engineName, form.browserSizeX, form.browserSizeY);
                        browser = pww.browsers["main"].browser;
                        page = pww.browsers["main"].page;
                        // A target of an earlier case belongs to its closed page, so each case starts
                        // without one.
                        currentLocator = null;
                    }

                    // ■アクションの実行
                    ActionResult actionResult = await ExecuteAction(testAction);
                    // ExecuteAction catches everything, so a failed step reaches this log and the
                    // sheet as a label and detail rather than aborting the run.
                    form.Log("テストケース完了" + "|" + testCaseId + "|" + actionResult.Label + "|" + actionResult.Detail + "|");

                    // 仕様書のExcelへ結果を記入し、上書き保存する

                    // 実施日時
                    sheetCases.Cells[row, 3].Value = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");

                    // 結果(OK?/NG/ERROR)
                    sheetCases.Cells[row, 4].Value = actionResult.Label;

                    // 備考
                    sheetCases.Cells[row, 5].Value = actionResult.Detail;

                    // Saving after each case keeps the results of the cases that have already
                    // finished if the run is stopped or later fails.
                    excelSpec.Save();
                    form.Log("仕様書のエクセルへ結果を記入し、上書き保存しました");

                    // ■NG/ERROR時(再テスト原因発生時)の処理
                    if (actionResult.Label != "OK")
                    {
                        // 再テスト要因が発生したらデバッグモードに入る

                        // ★デバッグチェックボックスON時のみです★(OFFのときはスルーします)

                        if (form.debugWhenTestFails)
                        {
                            form.Log("NGまたはERRORが発生したためデバッグモードに入ります");
                            // Debug is awaited before the browser is closed, so the failing page
                            // stays open for inspection until the run is resumed.
                            await Debug();
                        }
                    }

                    // ■ブラウザを閉じる
                    {
                        // Closing the browser here means the next case's OpenBrowserAsync can
                        // reuse the "main" key.
                        await pww.CloseBrowserAsync("main");
                        form.Log("ブラウザを閉じました");
                    }

                    // ■ケース単位の処理の終了
                }
                else
                {
                    // Reached when the retest setting skips the row. For example, a row with "OK"
                    // in column 4 is skipped under Undone and under NotOk.
                    form.Log("このテストケースは既に実施済みです");
                }

                // ケース番号を更新して次へ
                row++;
            }

#pragma warning disable CS8625
            form.Log("全てのテストケースが完了したか、もしくは停止ボタンが押されました。");
            // Reached after the last row, after a stop request, or after an empty ID or action.
            excelSpec.Close();
            form.Log("仕様書のエクセルを閉じました");
#pragma warning restore CS8625
        }
        catch (Exception ex)
        {
            // Any exception that escapes the case loop ends the whole run, not just the current
            // case. That includes failures to open Excel, create a folder or open the browser.
            form.Log("テスト実行中に致命的なエラーが発生しました。処理を終了します|" + ex.Message);
            excelSpec.Close();
            form.Log("仕様書のエクセルを閉じました");
        }
    }

    /// <summary>
    /// アクションのコード(複数行に渡る文字列)を受け取り、解釈して実行する処理です。
    /// <br />
    /// 例外はスローしません。
    /// </summary>
    /// <param name="action">アクションのコード(複数行に渡る文字列)</param>
    /// <returns>ラベルとメッセージの組を返します</returns>
    private async Task<ActionResult> ExecuteAction(string action)
    {
        // 返却値
        ActionResult ar = new ActionResult("OK");

        // The catch below turns the exceptions that ExecuteStep rethrows into an ERROR result,
        // which is why this method never throws.
        try
        {
            // ■ステップ一つずつに分割する
            string[] steps = action.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            // ■ステップのループ
            foreach (string step in steps)
            {
                // 実際にステップを実行し、失敗時はループから抜ける("NG"/"ERROR")
                StepResult stepResult = await ExecuteStep(step.Trim());
                // The label is passed on unchanged. A nested template's NG, for example, stays NG
                // in the case's own result.
                if (stepResult.Label != "OK")
                {
                    ar = new ActionResult(stepResult.Label, stepResult.Detail);
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            // 処理エラー 例外発生時の処理
            ar = new ActionResult("ERROR", "アクション実行時にエラーが発生しました" + "|" + ex.Message);
        }

        // OK is returned only when every step returned OK.
        return ar;
    }

    /// <summary>
    /// ステップのコード(1つのステップ)を受け取り、解釈して実行する処理です。
    /// <br />
    /// 例外はスローしません。
    /// </summary>
    /// <param name="step">ステップのコード(1つのステップ)</param>
    /// <returns>ラベルとメッセージの組を返します</returns>
    private async Task<StepResult> ExecuteStep(string step)
    {
        // 返却値
        StepResult? result = null;

        // Every exception in this try, including those thrown on purpose below, is rethrown with
        // the step text prefixed. ExecuteAction then records it as ERROR. A NG result, by
        // contrast, comes only from an explicit return.
        try
        {
            // This is the same template handling as CheckStep. The difference is that an unknown
            // or circular reference throws here and becomes ERROR.
            if (step.StartsWith("action."))
            {
                // ■網羅されていないケース⇒ネストして定義されたアクションを指す場合は、ネストした先のアクションを(再帰的に)呼び出す

                // action.xxxx() → xxxxのみを取り出す
                string actionKey = step.Substring("action.".Length).Replace("()", "");

                if (actionTemplates.ContainsKey(actionKey))
                {
                    string actionText = actionTemplates[actionKey];

                    // 展開中のアクションを再び指す(循環している)場合は、無限に再帰しないよう例外とする
                    if (nestedActionKeys.Add(actionKey) == false)
                    {
                        // Add failed, so the key was never added and nothing needs removing before
                        // the throw.
                        throw new Exception("循環して参照されているアクションテンプレートのキー" + "|" + actionKey);
                    }
                    // The nested ExecuteAction catches its own exceptions and returns normally, so
                    // the key is always removed on the next line.
                    ActionResult actionResult = await ExecuteAction(actionText);
                    nestedActionKeys.Remove(actionKey);
                    result = new StepResult(actionResult.Label, actionResult.Detail);

                }
                else
                {
                    // 参照しようとしたアクションテンプレートの名前が見つからない(テンプレートには存在しない)
                    throw new Exception("存在しないアクションテンプレートのキー" + "|" + actionKey);
                }
            }
            else
            {
                // 通常のステップを指す場合

                // StepParserを使ってステップを解析し、ActionNameとArgumentsを取得する
                StepParser.ParsedStep parsedStep = stepParser.ParseStep(step);
                // The step name selects one branch below. Arguments are read by index without a
                // count check, except where the count is tested explicitly.
                string action = parsedStep.ActionName;
                List<string> args = parsedStep.Arguments;

                // ステップの実行のログ書き込み
                form.Log("ステップを実行" + "|" + step);

                // target waits for the element to be visible and then makes it the current
                // locator. click, type and element screenshots act on that locator until the next
                // target.
                if (action == "target")
                {
                    // ■ターゲット要素のWait待機
                    var locator = (args.Count > 1)
                        ? page.Locator(args[0], new PageLocatorOptions { HasTextRegex = new Regex("^" + args[1] + "$") })
                        : page.Locator(args[0]);
#pragma warning disable CS8602
                    // The timeout comes from form.timeoutMs. With 5000, for example, the step
                    // fails after five seconds without a visible match.
                    try
                    {
                        // ★タイムアウト時間は実行設定オプションのスライダー値から取る★
                        await locator.WaitForAsync(new LocatorWaitForOptions
                        {
                            State = WaitForSelectorState.Visible,
                            Timeout = form.timeoutMs
                        });
                    }
                    catch (System.TimeoutException)
                    {
                        // タイムアウト=「指定の要素が見つかりません」という内容で結果を返す
                        await CreateEvidence("ターゲット要素が見つかりません");
                        // The full HTML is saved as a text file next to the screenshot so that the
                        // selector can be checked against the real page.
                        string html = await page.ContentAsync();
                        await CreateEvidenceText("ターゲット要素が見つからない場面のHTMLソースを保存します", html);
                        // This return happens before currentLocator is assigned, so a failed
                        // target leaves the previous target in place.
                        return new StepResult("NG", $"ターゲット要素が{form.timeoutMs}ms以内に見つかりませんでした。" + "|" + step);

                    }

#pragma warning restore CS8602

                    // ■ロケータの確定
                    int count;
                    // From this assignment on, the new locator is current even if the count check
                    // below returns NG.
                    currentLocator = locator;
                    // CountAsync counts all current matches of the selector and text filter.
                    count = await currentLocator.CountAsync();
                    if (count < 1)
                    {
                        // 「指定の要素は一意に定まりません」という内容で結果を返す
                        await CreateEvidence("ターゲット要素が一意に定まりません");
                        string html = await page.ContentAsync();
                        await CreateEvidenceText("ターゲット要素が一意に定まらない場面のHTMLソースを保存します", html);
                        return new StepResult("NG", $"ターゲット要素が一意に定まりませんでした({count})。" + "|" + step);
                    }

                    form.Log("要素が過不足無く１件見つかりました。");

                    // ロケータ(ターゲット要素)のスクリーンショットを撮影する
                    await CreateEvidenceElement("この要素をターゲットに設定しました");

                    result = new StepResult("OK");
                }
                else if (action == "click")
                {
                    // ■ターゲット要素が選択されているかチェック
                    if (currentLocator == null)
                    {
                        // click and type return this same shared result object whenever no target
                        // has been set in the current case.
                        return stepResultLocatorIsNull;
                    }

                    await CreateEvidenceElement("この要素をクリックします");
                    // The screenshot is taken before the click because the click may navigate away
                    // or remove the element.
                    await currentLocator.ClickAsync();

                    result = new StepResult("OK");
                }
                else if (action == "type")
                {
                    // ■ターゲット要素が選択されているかチェック
                    if (currentLocator == null)
                    {
                        return stepResultLocatorIsNull;
                    }
                    await CreateEvidenceElement("この要素に入力します");

                    // ターゲットであるロケータにフォーカスを当てて入力
                    await currentLocator.FocusAsync();
                    // Keystrokes go through the page keyboard, so they land in whichever element
                    // has focus, which FocusAsync has just set.
                    await page.Keyboard.TypeAsync(args[0]);

                    await CreateEvidence("文字を入力しました");
                    result = new StepResult("OK");
                }
                else if (action == "wait")
                {
                    // シンプルに待つ
                    bool succeed = int.TryParse(args[0], out int waitValueMs);
                    // An argument that is not an integer falls back to one second. For example,
                    // "500" waits 500 ms and "abc" waits 1000 ms.
                    await Task.Delay(succeed ? waitValueMs : 1000);
                    result = new StepResult("OK");
                }
                else if (action == "waitVisible")
                {
                    // Visibleで待機の要素待機
                    var locator = (args.Count > 1)
                        ? page.Locator(args[0], new PageLocatorOptions { HasTextRegex = new Regex("^" + args[1] + "$") })
                        : page.Locator(args[0]);

                    // The flag moves the evidence and NG return out of the catch block.
                    int failed = 0;
                    try
                    {
                        // ★タイムアウト時間は実行設定オプションのスライダー値から取る★
                        await locator.WaitForAsync(new LocatorWaitForOptions
                        {
                            State = WaitForSelectorState.Visible,
                            Timeout = form.timeoutMs
                        });
                    }
                    catch (System.TimeoutException)
                    {
                        failed = 1;
                    }

                    if (failed == 1)
                    {
                        // タイムアウト=「指定の要素が見つかりません」という内容で結果を返す
                        await CreateEvidence("要素が見つかりません");
                        string html = await page.ContentAsync();
                        await CreateEvidenceText("要素が見つからない場面のHTMLソースを保存します", html);
                        // waitVisible only waits. It does not change currentLocator, so later
                        // click or type steps still use the last target.
                        return new StepResult("NG", $"要素が{form.timeoutMs}ms以内に見つかりませんでした。");
                    }

                    await CreateEvidence("要素が見つかりました");

                    result = new StepResult("OK");
                }
                else if (action == "waitAttached")
                {
                    // Attachedで待機の要素待機
                    var locator = (args.Count > 1)
                        ? page.Locator(args[0], new PageLocatorOptions { HasTextRegex = new Regex("^" + args[1] + "$") })
                        : page.Locator(args[0]);

                    int failed = 0;
                    try
                    {
                        // ★タイムアウト時間は実行設定オプションのスライダー値から取る★
                        await locator.WaitForAsync(new LocatorWaitForOptions
                        {
                            State = WaitForSelectorState.Attached,
                            Timeout = form.timeoutMs
                        });
                    }
                    catch (System.TimeoutException)
                    {
                        // Attached only requires the element to be in the DOM. A hidden element
                        // therefore passes here, though it would time out in waitVisible.
                        failed = 1;
                    }

                    if (failed == 1)
                    {
                        // タイムアウト=「指定の要素が見つかりません」という内容で結果を返す
                        await CreateEvidence("要素が見つかりません(Attached)");
                        string html = await page.ContentAsync();
                        await CreateEvidenceText("要素が見つからない場面のHTMLソースを保存します", html);
                        return new StepResult("NG", $"要素が{form.timeoutMs}ms以内に見つかりませんでした。");
                    }
                    await CreateEvidence("要素が見つかりました(Attachedのため目視出来ない可能性があります)");

                    result = new StepResult("OK");
                }
                else if (action == "waitExistsHtml")
                {
                    // ページソースに特定の文字列が存在するのを待ちます⇒SPA check(1pxは居るけど文言がない対策)
                    int intervalMs = 250;
                    // Only the delays are counted, not the time ContentAsync takes. With a 1000 ms
                    // timeout the HTML is polled at 0, 250, 500 and 750 ms of counted time, and
                    // the real wait can be longer.
                    int elapsedMs = 0;
                    string keyword = args[0]; // 探したい文字列

                    while (elapsedMs < form.timeoutMs)
                    {
                        string content = await page.ContentAsync(); // HTMLを取得

                        // The match is an ordinal, case-sensitive substring search in the
                        // serialized DOM, so it can match text in attributes or scripts as well as
                        // visible text.
                        if (content.Contains(keyword))
                        {
                            // 見つかった
                            int matchIndex = content.IndexOf(keyword);

                            // 前10文字からキーワードの長さ+20文字分を抜き出す（端は調整）
                            int startIndex = Math.Max(0, matchIndex - 10);
                            // Despite its name, this value is a length passed to Substring.
                            // Example: keyword "abc" at index 50 in a 200-character page gives
                            // start 40 and length 23, covering 10 characters before, the keyword
                            // and 10 after. At index 3 the start clamps to 0, giving 3 before and
                            // 17 after.
                            int endIndex = Math.Min(keyword.Length + 20, content.Length - startIndex);

                            string snippet = content.Substring(startIndex, endIndex);

                            await CreateEvidence("指定の文字列が見つかりました");

                            // 抜き出した箇所をエビデンスとして残す
                            await CreateEvidenceText("指定の文字列が見つかりました", "..." + snippet + "...");

                            result = new StepResult("OK");
                            return result;
                        }

                        await Task.Delay(intervalMs);
                        elapsedMs += intervalMs;
                    }

                    // 指定の文言が存在しない
                    await CreateEvidence("指定の文字列が見つかりません");
                    // The final HTML is taken after the last poll, so it shows what the page held
                    // when the wait gave up.
                    string source = await page.ContentAsync();
                    await CreateEvidenceText("指定の文字列が見つからない場面のHTMLソースを保存します", source);
                    return new StepResult("NG", $"文字列「{keyword}」が{form.timeoutMs}ms以内に見つかりませんでした。");
                }
                else if (action == "urlIncludes")
                {
                    // ■指定の文字列が含まれるかどうかチェックする
                    if (this.page.Url.Contains(args[0]) == false)
                    {
                        result = new StepResult("NG", "URL内に文字列が見つかりません" + "|" + this.page.Url + "|" + args[0]);
                    }
                    else
                    {
                        result = new StepResult("OK");
                    }
                }
                else if (action == "debug")
                {
                    // ■デバッグ状態にシフトする
                    await Debug();
                    // The step reports OK after the resume, whatever the tester did in the browser
                    // meanwhile.
                    result = new StepResult("OK");
                }
                else if (action == "goto")
                {
                    // ■URLを直接入力して遷移する
                    await CreateEvidence("指定のURLへ直接遷移します");
                    form.Log("指定のURLへ遷移中");
                    // The screenshot above shows the page before navigation. GotoAsync then waits
                    // for Playwright's default load state.
                    await page.GotoAsync(args[0]);
                    form.Log("遷移完了");
                    result = new StepResult("OK");
                }
                else
                {
                    // Not reached for names that CheckStep accepts, but a run started without a
                    // check can reach it.
                    throw new Exception("未定義のアクション" + "|" + action);
                }
            }
        }
        catch (Exception ex)
        {
            // 例外発生時の処理
            throw new Exception("ステップ(" + step + ")にて例外発生" + "|" + ex.Message);
        }

        return result;
    }

    /// <summary>
    /// シート上の2つの列(first,second)を辞書型にして返します。
    /// </summary>
    /// <param name="sheet">辞書型に変換するシート</param>
    /// <returns>シート上の2つの列(first,second)を辞書型にして返します。</returns>
    public static Dictionary<string, string> WorksheetToDictionary(Excel.Worksheet? sheet)
    {
        // Keys come from column 1 and values from column 2. A repeated key is overwritten, so the
        // lower row wins.
        Dictionary<string, string> result = new Dictionary<string, string>();

        int row = 2; // 1行目ヘッダ

        // ★未入力セルが出てくるまで読み込む
        while (string.IsNullOrEmpty(sheet.Cells[row, 1].Text) == false)
        {
            string key = sheet.Cells[row, 1].Text;
            string value = sheet.Cells[row, 2].Text;

            result[key] = value;

            row++;
        }

        return result;
    }

    /// <summary>
    /// The check and run paths use four result types, each a label ("OK", "NG" or "ERROR") plus a
    /// detail string whose default is empty.
    /// </summary>
    private class CheckStepResult
    {
        public string Label { get; set; }
        public string Detail { get; set; }

        public CheckStepResult(string label, string detail = "")
        {
            this.Label = label;
            this.Detail = detail;
        }
    }

    private class CheckActionResult
    {
        public string Label { get; set; }
        public string Detail { get; set; }

        public CheckActionResult(string label, string detail = "")
        {
            this.Label = label;
            this.Detail = detail;
        }
    }

    private class StepResult
    {
        public string Label { get; set; }
        public string Detail { get; set; }

        public StepResult(string label, string detail = "")
        {
            this.Label = label;
            this.Detail = detail;
        }
    }

    private class ActionResult
    {
        public string Label { get; set; }
        public string Detail { get; set; }

        public ActionResult(string label, string detail = "")
        {
            this.Label = label;
            this.Detail = detail;
        }
    }

    /// <summary>
    /// 仕様書ファイルの、シートごとの文法面のチェック処理です
    /// </summary>
    public bool CheckSpecFormat()
    {
        // Uses the same sheets, templates and parser fields as RunTests but opens no browser.
        // Excel is closed on every return path.
        form.Log("仕様書のチェックを開始します。");

        try
        {
            // ■仕様書を開く

            excelSpec.Open(form.specFilePath, false); // 非表示で開く

            // The check writes nothing, so it continues on a read-only copy. The later run will
            // stop at the same condition.
            if (excelSpec.workbook.ReadOnly == true)
            {
                form.Log("エクセルが読み取り専用で開かれました。実際のテスト開始時は、書き込みの必要があるため、同じファイルを開いている場合は閉じるなど対処して下さい。");
                // ※処理は中止しない
            }
            // ■必要なシートへの参照を取る
            string[] sheetNames = new string[] { "ケース", "テキストテンプレート", "アクションテンプレート" };

            foreach (string sheetname in sheetNames)
            {
                // ContainsKey on Sheets lets a missing sheet be reported by name instead of
                // failing on lookup.
                if (excelSpec.Sheets.ContainsKey(sheetname) == false)
                {
                    form.Log("シート「" + sheetname + "」が見つかりません。");
                    excelSpec.Close();
                    return false;
                }
            }

            Excel.Worksheet sheetCases = excelSpec.Sheets["ケース"];
            Excel.Worksheet sheetTextTemplates = excelSpec.Sheets["テキストテンプレート"];
            Excel.Worksheet sheetActionTemplates = excelSpec.Sheets["アクションテンプレート"];

            // ■テキストテンプレートのシートからデータ(辞書型)を取れるか確認
            try
            {
                // The dictionaries and parser are stored in the same fields that RunTests uses and
                // later replaces.
                textTemplates = WorksheetToDictionary(sheetTextTemplates);
            }
            catch (Exception)
            {
                // 辞書化(列の分類)できていないとチェキれないので、終了するしか無い
                form.Log("テキストテンプレートの内容を正しく読み込めませんでした。チェックを終了します。");
                excelSpec.Close();
                return false;
            }

            // ■アクションテンプレート(辞書型)を取れるか確認
            try
            {
                actionTemplates = WorksheetToDictionary(sheetActionTemplates);
            }
            catch (Exception)
            {
                // 辞書化(列の分類)できていないとチェキれないので、終了するしか無い
                form.Log("アクションテンプレートの内容を正しく読み込めませんでした。チェックを終了します。");
                excelSpec.Close();
                return false;
            }

            // ■アクション文法用パーサーを作成
            stepParser = new StepParser(textTemplates); // ★StepParser用にテキストテンプレート情報を渡しておく

            // ■ケースページのループを開始(2行目から)
            int row = 2;
            // Rows are read until the first empty ID, in the same way as RunTests, so the rows
            // checked here are the rows a run would reach.
            while (string.IsNullOrEmpty(sheetCases.Cells[row, 1].Text) == false)
            {
                string testCaseId = sheetCases.Cells[row, 1].Text; // No列
                string testAction = sheetCases.Cells[row, 2].Text; // 手順列

                // Column 1 is known to be non-empty here, so only an empty action can trigger this
                // break.
                if (string.IsNullOrEmpty(testCaseId) || string.IsNullOrEmpty(testAction))
                {
                    // テストケースID/テスト手順、どちらかが空→テストの終了とみなす
                    break;
                }
                else
                {
#pragma warning disable CS8604
                    // ■記法チェック - アクション文法の分解＆検証
                    CheckActionResult checkActionResult = CheckAction(testAction);

                    // The first bad row ends the check. Its row number is logged as the sheet row,
                    // starting at 2 for the first case.
                    if (checkActionResult.Label != "OK")
                    {
                        form.Log(string.Format("仕様書に問題が見つかりました。{0}行目、ケースID={1}。|{2}", row, testCaseId, checkActionResult.Detail));
                        excelSpec.Close();

                        return false; // 記法チェックNGを発見したため即return...☆
                    }
#pragma warning restore CS8604
                }

                row++;
            }

            form.Log("仕様書のチェックが完了しました。問題はありません。");
            excelSpec.Close();

            return true;
        }
        catch (Exception ex)
        {
            form.Log("エラーが発生し、チェックを完了できませんでした。" + "|" + ex.Message);
            excelSpec.Close();
            return false; // 途中終了...☆
        }
    }

    /// <summary>
    /// テスト実行のデバッグ状態に遷移する処理です
    /// </summary>
    public async Task Debug()
    {
        form.Log("デバッグモードに入りました。再開時は「デバッグから再開」ボタンを押してください。");
        // A new source is created on each entry, so a result set during an earlier pause does not
        // complete this one. The wait ends only when something sets a result on tcs.
        tcs = new TaskCompletionSource<bool>();

        form.EnableResumeButton(true);

        // RunTests and ExecuteStep both await this, so the test run stays paused here until the
        // resume.
        await tcs.Task;

        form.EnableResumeButton(false);

        form.Log("デバッグを終了し、テストを再開します。");
    }

    /// <summary>
    /// エビデンス(ファイル名用日時付き、指定の文字列(キャプション付き))のスクリーンショットを
    /// 現在のテスト結果フォルダ直下に作成します。
    /// <br />
    /// 例外を発生させます。呼び出し元でtry-catchで対処して下さい。
    /// </summary>
    /// <param name="caption">ファイル名に記載する指定の文字列(キャプション)</param>
    public async Task CreateEvidence(string caption)
    {
        try
        {
            // The millisecond timestamp prefix makes evidence files sort in the order they were
            // taken. The caption is used as part of the file name.
            string currentTimeStampString = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            string path = Path.Combine(currentEvdSubFolderPath, currentTimeStampString + "_" + caption + ".png");
            // FullPage captures the whole scrollable page, not just the viewport.
            await page.ScreenshotAsync(new PageScreenshotOptions { Path = path, FullPage = true });
        }
        catch (Exception ex)
        {
            throw new Exception("エビデンス作成時にエラーが発生しました" + "|" + ex.Message);
        }
    }

    /// <summary>
    /// 要素エビデンス(ファイル名用日時付き、指定の文字列(キャプション付き))のスクリーンショットを
    /// 現在のテスト結果フォルダ直下に作成します。
    /// <br />
    /// 例外を発生させます。呼び出し元でtry-catchで対処して下さい。
    /// </summary>
    /// <param name="caption">ファイル名に記載する指定の文字列(キャプション)</param>
    public async Task CreateEvidenceElement(string caption)
    {
        try
        {
            string currentTimeStampString = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");
            string path = Path.Combine(currentEvdSubFolderPath, currentTimeStampString + "_" + caption + ".png");
            // Only the current target element is captured. Callers use this after target has set
            // currentLocator or after click or type has confirmed it is not null.
            await currentLocator.ScreenshotAsync(new LocatorScreenshotOptions { Path = path });
        }
        catch (Exception ex)
        {
            throw new Exception("要素エビデンス作成時にエラーが発生しました" + "|" + ex.Message);
        }
    }

    /// <summary>
    /// テキストをエビデンスに出力する際のエビデンス(ファイル名用日時付き、指定の文字列(キャプション)付き)を
    /// 現在のテスト結果フォルダ直下に作成します。
    /// <br />
    /// 例外を発生させます。呼び出し元でtry-catchで対処して下さい。
    /// </summary>
    /// <param name="caption">ファイル名に記載する指定の文字列(キャプション)</param>
    /// <param name="description">ファイルに記載するテキスト本文</param>
    public async Task CreateEvidenceText(string caption, string description)
    {
        try
        {
            string currentTimeStampString = DateTime.Now.ToString("yyyyMMdd_HHmmss_fff");

            // Writes with UTF-8 so that Japanese captions in the HTML and snippets are kept. Any
            // existing file with the same name is replaced.
            File.WriteAllText(
                Path.Combine(currentEvdSubFolderPath, currentTimeStampString + "_" + caption + ".txt"),
                description,
                System.Text.Encoding.UTF8
            );
        }
        catch (Exception ex)
        {
            throw new Exception("テキストエビデンス作成時にエラーが発生しました" + "|" + ex.Message);
        }
    }
}
