/*
 * Checks StepParser on single step lines, using a text template that holds the single key user.
 */
using WebTesterPlaywright;
using Xunit;

public class StepParserTests
{
    private readonly StepParser parser = new StepParser(new Dictionary<string, string> { ["user"] = "山田 太郎" });

    [Fact]
    public void 裸の語はテキストテンプレートで引かれ_引用符の中はそのまま渡される()
    {
        // Spaces around names, commas and parentheses are ignored. A bare word is looked up in the
        // template, while quoted text, even empty text, keeps its commas and spaces.
        var step = parser.ParseStep("  target ( user , \"a, b \" ,\"\")  ");

        Assert.Equal("target", step.ActionName);
        Assert.Equal(new[] { "山田 太郎", "a, b ", "" }, step.Arguments);
        Assert.Empty(parser.ParseStep("page.click_x-1()").Arguments);
    }

    [Theory]
    [InlineData(".click()", "0文字目")]
    [InlineData("go to(x)", "3文字目")]
    [InlineData("cl!ck()", "2文字目")]
    [InlineData("type(\"abc\"!)", "10文字目")]
    [InlineData("click() x", "想定外の文字")]
    [InlineData("click(", "構文が終了していない")]
    [InlineData("type(\"abc", "文字列が閉じていない")]
    [InlineData("type(other)", "存在しないキー'other'")]
    public void 構文の誤りは例外になる(string step, string message)
    {
        // Positions in the messages count from zero: in go to(x) the error falls on the t at index
        // 3, and in type("abc"!) it falls on the ! at index 10.
        var ex = Assert.Throws<Exception>(() => parser.ParseStep(step));
        Assert.Contains(message, ex.Message);
    }
}
