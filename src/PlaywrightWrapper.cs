/*
 * Runs one Playwright driver and a set of named browsers, each with one context and one page.
 * OpenAsync must finish before OpenBrowserAsync, which otherwise throws. CloseBrowserAsync closes
 * a single entry, and DisposeAsync or CloseAsync closes every entry and then disposes the driver.
 */
using Microsoft.Playwright;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

public class PlaywrightWrapper : IAsyncDisposable
{
    public IPlaywright? playwright;
    public Dictionary<string, PlaywrightBrowserWrapper> browsers = new();

    public async Task OpenAsync()
    {
        playwright = await Playwright.CreateAsync();
    }

    public async Task<PlaywrightBrowserWrapper> OpenBrowserAsync(string name, bool headless, string engineName, int sizeX, int sizeY)
    {
        if (playwright == null)
        {
            throw new InvalidOperationException("Playwrightの初期化が未完了です");
        }

        var options = new BrowserTypeLaunchOptions
        {
            Headless = headless
        };

        // Matching is exact and case-sensitive: "Firefox" launches Firefox, but "firefox" throws.
        IBrowser browser = engineName switch
        {
            "Chromium" => await playwright.Chromium.LaunchAsync(options),
            "Firefox" => await playwright.Firefox.LaunchAsync(options),
            "Webkit" => await playwright.Webkit.LaunchAsync(options),
            _ => throw new ArgumentException("未対応のブラウザ名です: " + engineName)
        };

        var context = await browser.NewContextAsync();
        var page = await context.NewPageAsync();
        await page.SetViewportSizeAsync(sizeX, sizeY);

        // The new browser is launched before the old one is closed, so if launching throws, the
        // existing entry under that name stays open and registered.
        var wrapper = new PlaywrightBrowserWrapper(browser, context, page);
        // Reusing a name closes the previous browser and replaces the entry.
        await CloseBrowserAsync(name);
        browsers[name] = wrapper;
        return wrapper;
    }

    public async Task CloseBrowserAsync(string name)
    {
        // An unknown name does nothing.
        if (browsers.TryGetValue(name, out var wrapper))
        {
            await wrapper.DisposeAsync();
            browsers.Remove(name);
        }
    }

    public async ValueTask CloseAsync()
    {
        await DisposeAsync();
    }

    public async ValueTask DisposeAsync()
    {
        foreach (var wrapper in browsers.Values)
        {
            // Entries are only removed after the loop, because removing them while iterating the
            // dictionary would throw.
            await wrapper.DisposeAsync();
        }
        browsers.Clear();
        // The null check makes disposal a no-op for the driver when OpenAsync never ran or
        // disposal already happened, and OpenAsync can afterwards create a fresh driver.
        playwright?.Dispose();
        playwright = null;
    }
}

public class PlaywrightBrowserWrapper : IAsyncDisposable
{
    public readonly IBrowser browser;
    public readonly IBrowserContext context;
    public IPage page;

    public PlaywrightBrowserWrapper(IBrowser browser, IBrowserContext context, IPage page)
    {
        this.browser = browser;
        this.context = context;
        this.page = page;
    }

    public async ValueTask DisposeAsync()
    {
        // Closes from the innermost object outward: page, then context, then browser.
        await page.CloseAsync();
        await context.CloseAsync();
        await browser.CloseAsync();
    }
}
