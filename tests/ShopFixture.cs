/*
 * Runs the Banks and Shop stub apps as child processes on free loopback ports and waits until the
 * Shop's plugins page shows two installs. It then gives tests helpers to configure both payment
 * plugins and place orders. Browser wraps one cookie-keeping HttpClient and returns each response
 * as a Page, which pulls forms, order links and element text out of the HTML by regex. Tests in
 * the "Shop" collection share one fixture, so InitializeAsync sets Bank and Shop before any helper
 * builds URLs from them, and DisposeAsync ends both process trees.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace Nop.Plugin.Payments.Tests;

/// <summary>
/// Starts the Banks and the Shop on free ports of 127.0.0.1, as the README's start command does.
/// </summary>
public sealed class ShopFixture : IAsyncLifetime
{
    // the Banks' own merchant values (stubs/Banks/appsettings.json)
    public const string Mid = "0020000001";
    public const string SharedSecret = "cardlink-shared-secret";
    public const string ConfirmationPwd = "cardlink-confirmation-password";
    public const string ApiKey = "6b2c8e4a-1f3d-4c5b-9a7e-2d4f6a8b0c1e";

    /// <summary>
    /// Kept so that DisposeAsync can kill every started process.
    /// </summary>
    private readonly List<Process> _processes = new();
    private readonly System.Text.StringBuilder _log = new();

    public string Shop { get; private set; }
    public string Bank { get; private set; }

    private static string FreeUrl()
    {
        // Port 0 makes the OS pick a free port; the listener is stopped at once so the child
        // process can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return $"http://127.0.0.1:{port}";
    }

    private void Start(string project, string url)
    {
        var root = AppContext.BaseDirectory;
        // Walks up from the test output folder until the solution file is found, giving the
        // repository root.
        while (!File.Exists(Path.Combine(root, "Nop.Plugin.Payments.slnx")))
            root = Path.GetDirectoryName(root);
        // For a base directory such as ".../bin/Debug/net10.0/", trimming the slash and taking the
        // parent's name yields "Debug", so the stubs run from the same build configuration.
        var configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/')));
        var dir = Path.Combine(root, "stubs", project);
        // The --contentRoot points the stub at its project folder, so it reads its settings there
        // instead of from the test folder.
        var info = new ProcessStartInfo("dotnet", $"{Path.Combine(dir, "bin", configuration, "net10.0", project + ".dll")} --urls {url} --contentRoot {dir}")
        {
            WorkingDirectory = dir,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        var process = Process.Start(info);
        // Both streams go into one log, which is only shown when startup times out.
        process.OutputDataReceived += (_, e) => _log.AppendLine(e.Data);
        process.ErrorDataReceived += (_, e) => _log.AppendLine(e.Data);
        // Asynchronous reading keeps the redirected pipes drained, so the child never blocks on a
        // full output buffer.
        process.BeginOutputReadLine();
        process.BeginErrorReadLine();
        _processes.Add(process);
    }

    public async Task InitializeAsync()
    {
        Bank = FreeUrl();
        Shop = FreeUrl();
        Start("Banks", Bank);
        Start("Shop", Shop);
        var browser = new Browser();
        // Polls up to 300 times with a 100 ms pause, about 30 seconds plus request time.
        for (var i = 0; i < 300; i++)
        {
            try
            {
                var page = await browser.GetAsync(Shop + "/Home/Plugins");
                // Ready only when ": installed" appears exactly twice; connection errors while the
                // Shop is still starting are ignored.
                if (Regex.Matches(page.Body, ": installed").Count == 2)
                    return;
            }
            catch (HttpRequestException)
            {
            }
            await Task.Delay(100);
        }
        throw new TimeoutException("The Shop did not start: " + _log);
    }

    public Task DisposeAsync()
    {
        // Passing true kills each process together with its child processes.
        foreach (var process in _processes)
            process.Kill(true);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Only the installment steps and fee vary; the merchant values come from the constants, and
    /// the bank URL points at the Banks stub.
    /// </summary>
    public Task<Page> ConfigureCardLinkAsync(Browser browser, string steps = "100-2|500-6|10000-12", string fee = "2") =>
        browser.PostAsync(Shop + "/Admin/PaymentCardLink/Configure", new()
        {
            ["AdditionalFee"] = fee, ["TransactModeId"] = "1", ["PaymentTypeId"] = "2", ["MerchantID"] = Mid, ["ShopName"] = "Shop",
            ["BankURL"] = Bank + "/cardlink/vpos", ["ConfirmationPwd"] = ConfirmationPwd, ["SharedSecret"] = SharedSecret,
            ["ActivationCode"] = "1111-2222-3333", ["InterestRate"] = "0", ["InstallmentsSteps"] = steps
        });

    /// <summary>
    /// The apiKey parameter lets a test send a key other than the Banks' one.
    /// </summary>
    public Task<Page> ConfigureNexiAsync(Browser browser, string apiKey = ApiKey, string fee = "0") =>
        browser.PostAsync(Shop + "/Admin/PaymentNexi/Configure", new()
        {
            ["AdditionalFee"] = fee, ["TransactModeId"] = "0", ["ApiKey"] = apiKey, ["BaseURL"] = Bank + "/nexi", ["ActivationCode"] = "1111-2222-3333"
        });

    /// <summary>
    /// Puts a product at the price in a new customer's cart and confirms the order with the method.
    /// </summary>
    public async Task<Page> ConfirmAsync(Browser browser, string method, decimal price, Dictionary<string, string> paymentInfo = null)
    {
        // The cart lives in this Browser's cookies, so the confirm post must use the same Browser.
        await browser.PostAsync(Shop + "/Home/AddToCart", new() { ["price"] = price.ToString() });
        // The fixed checkout fields are set after copying paymentInfo, so they override any key of
        // the same name.
        var form = new Dictionary<string, string>(paymentInfo ?? new())
        {
            ["method"] = method, ["Email"] = "buyer@example.com", ["Address1"] = "Street 1", ["City"] = "Athens",
            ["ZipPostalCode"] = "10000", ["CountryId"] = "1"
        };
        return await browser.PostAsync(Shop + "/Home/Confirm", form);
    }
}

[CollectionDefinition("Shop")]
public class ShopCollection : ICollectionFixture<ShopFixture>
{
}

public record Page(HttpStatusCode Status, string Url, string Location, string Body)
{
    /// <summary>
    /// The action and fields of the page's n-th form.
    /// </summary>
    public (string Action, Dictionary<string, string> Fields) Form(int index = 0)
    {
        // Matches only forms whose tag has an action; group 2 holds the rest of the tag and its
        // inner HTML up to the first "</form>". An index past the last form throws.
        var form = Regex.Matches(Body, "<form[^>]*action=\"([^\"]*)\"(.*?)</form>", RegexOptions.Singleline)[index];
        // Only hidden inputs written with type before name are read; a missing value gives an
        // empty string, and repeated names throw.
        var fields = Regex.Matches(form.Groups[2].Value, "<input type=\"hidden\" name=\"([^\"]*)\"(?: value=\"([^\"]*)\")?")
            .ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
        return (WebUtility.HtmlDecode(form.Groups[1].Value), fields);
    }

    /// <summary>
    /// Empty when the body holds no completed-order link.
    /// </summary>
    public string OrderLink => Regex.Match(Body, "/checkout/completed/\\d+").Value;

    /// <summary>
    /// Returns the text before the first tag inside the element with that id, or empty if no such
    /// element exists.
    /// </summary>
    public string Text(string id) => Regex.Match(Body, $"id=\"{id}\">([^<]*)<").Groups[1].Value;
}

/// <summary>
/// A customer's browser: keeps its cookies and follows no redirect by itself.
/// </summary>
public class Browser
{
    /// <summary>
    /// With automatic redirects off, tests see each 3xx response and its Location; the cookie
    /// container keeps one session per Browser.
    /// </summary>
    private readonly HttpClient _client = new(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });

    private static async Task<Page> ReadAsync(HttpResponseMessage response) =>
        new(response.StatusCode, response.RequestMessage.RequestUri.ToString(), response.Headers.Location?.ToString(), await response.Content.ReadAsStringAsync());

    public async Task<Page> GetAsync(string url) => await ReadAsync(await _client.GetAsync(url));

    public async Task<Page> PostAsync(string url, Dictionary<string, string> fields) =>
        await ReadAsync(await _client.PostAsync(url, new FormUrlEncodedContent(fields)));

    public Task<Page> SubmitAsync(Page page, int index = 0)
    {
        var (action, fields) = page.Form(index);
        return PostAsync(new Uri(new Uri(page.Url), action).ToString(), fields);
    }

    /// <summary>
    /// Follows the redirects from a page to the page they end on.
    /// </summary>
    public async Task<Page> FollowAsync(Page page)
    {
        // Each hop is a GET resolved against the current page's URL, ending at the first response
        // without a Location header.
        while (page.Location != null)
            page = await GetAsync(new Uri(new Uri(page.Url), page.Location).ToString());
        return page;
    }
}
