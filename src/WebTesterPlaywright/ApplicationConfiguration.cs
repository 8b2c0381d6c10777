/*
 * Sets up Windows Forms drawing: visual styles on and GDI text rendering as the default, which
 * must happen before any window exists.
 */
namespace WebTesterPlaywright
{
    /// <summary>
    /// .NET 6以降ではジェネレーターが作るアプリケーション設定を、net48向けに書いたものです
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
