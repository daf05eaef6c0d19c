/*
 * Drives the CardLink payment plug-in end to end through the shop: texts and settings on install
 * and uninstall, saving the configuration, hiding the method and offering installments at
 * checkout, the signed form sent to the bank and the bank's confirm, cancel and tampered replies.
 * xUnit shares one ShopFixture across the "Shop" collection, so state saved in the shop by one
 * test can still be there in the next, while each test gets a new Browser. Most tests go through
 * PayAtBankAsync, which saves CardLink's settings, confirms an order of 300 and walks the browser
 * to the bank's page.
 */
using System.Net;
using Xunit;

namespace Nop.Plugin.Payments.Tests;

[Collection("Shop")]
public class CardLinkTests(ShopFixture shop)
{
    private readonly Browser _browser = new();

    /// <summary>
    /// Confirms an order and walks it to the bank's page: Pay, then the signed fields the bank got.
    /// </summary>
    private async Task<(Page BankPage, Dictionary<string, string> Signed)> PayAtBankAsync(string installments = "3")
    {
        await shop.ConfigureCardLinkAsync(_browser);
        // The Installments value is posted with the confirm form; "Χωρίς Δόσεις" picks the
        // one-time payment instead of a count.
        var confirm = await shop.ConfirmAsync(_browser, "Payments.CardLink", 300, new() { ["Installments"] = installments });
        var pay = await _browser.FollowAsync(confirm);
        var bankPage = await _browser.SubmitAsync(pay);
        // Signed is read from the Pay page's form, which holds the fields that SubmitAsync posted
        // to the bank, not from the bank's reply.
        return (bankPage, pay.Form().Fields);
    }

    [Fact]
    public async Task InstallWritesSettingsAndTextsAndUninstallRemovesThem()
    {
        var configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentCardLink/Configure");
        Assert.Contains("Πρόσθετο τελος", configure.Body);

        // After uninstall, the page shows the raw resource key and an ActivationCode input with no
        // value, which shows that both the texts and the settings were deleted.
        await _browser.PostAsync(shop.Shop + "/Home/Uninstall", new() { ["systemName"] = "Payments.CardLink" });
        Assert.Contains("CardLink (Payments.CardLink 4.8, Payment methods): not installed", (await _browser.GetAsync(shop.Shop + "/Home/Plugins")).Body);
        configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentCardLink/Configure");
        Assert.Contains("Plugins.Payments.CardLink.Fields.AdditionalFee", configure.Body);
        Assert.Contains("name=\"ActivationCode\" />", configure.Body);

        // Reinstalling writes the Greek texts, the default activation code and the bank's test URL
        // back.
        await _browser.PostAsync(shop.Shop + "/Home/Install", new() { ["systemName"] = "Payments.CardLink" });
        configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentCardLink/Configure");
        Assert.Contains("Πρόσθετο τελος", configure.Body);
        Assert.Contains("name=\"ActivationCode\" value=\"0000-0000-0000\"", configure.Body);
        Assert.Contains("value=\"https://ecommerce-test.cardlink.gr/vpos/shophandlermpi\"", configure.Body);
    }

    [Fact]
    public async Task ConfigureSavesAndAFeeThatFailsBindingReShowsTheSavedValues()
    {
        await shop.ConfigureCardLinkAsync(_browser, fee: "2.5");
        var configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentCardLink/Configure");
        Assert.Contains("name=\"AdditionalFee\" value=\"2.5\"", configure.Body);
        Assert.Contains($"name=\"BankURL\" value=\"{shop.Bank}/cardlink/vpos\"", configure.Body);
        Assert.Contains("<option value=\"2\" selected=\"selected\">MasterCard</option>", configure.Body);

        // A non-numeric fee fails model binding, so the page is shown again with the saved values:
        // the fee of 2.5 stays, and MerchantID keeps the fixture's value rather than the posted
        // "other".
        var failed = await _browser.PostAsync(shop.Shop + "/Admin/PaymentCardLink/Configure", new() { ["AdditionalFee"] = "abc", ["MerchantID"] = "other" });
        Assert.Contains("name=\"AdditionalFee\" value=\"2.5\"", failed.Body);
        Assert.Contains($"name=\"MerchantID\" value=\"{ShopFixture.Mid}\"", failed.Body);
    }

    [Fact]
    public async Task CheckoutHidesTheMethodWithoutLicenceAndOffersTheInstallmentsForTheCart()
    {
        await shop.ConfigureCardLinkAsync(_browser);
        await _browser.PostAsync(shop.Shop + "/Home/AddToCart", new() { ["price"] = "300" });

        // Without a licence the method is left out of the list, yet naming it in the query still
        // renders its payment info, because Checkout looks the component up among all installed
        // methods, not only the listed ones.
        Assert.DoesNotContain("Payments.CardLink\">CardLink", (await _browser.GetAsync(shop.Shop + "/Home/Checkout")).Body);
        var checkout = await _browser.GetAsync(shop.Shop + "/Home/Checkout?method=Payments.CardLink");
        // For a cart of 300, six installments of 300 / 6 = 50.00 are the most offered, so no
        // seventh option appears.
        Assert.Contains("<option value=\"6\">6 δόσεις των 50.00</option>", checkout.Body);
        Assert.DoesNotContain("<option value=\"7\">", checkout.Body);
    }

    [Fact]
    public async Task ProductShowsTheMaximumInstallmentsForItsPrice()
    {
        await shop.ConfigureCardLinkAsync(_browser);
        Assert.Contains("Μέχρι και 2 άτοκες δόσεις", (await _browser.GetAsync(shop.Shop + "/Home/Product?price=99")).Body);
        // a step's amount is the first one above the price
        Assert.Contains("Μέχρι και 6 άτοκες δόσεις", (await _browser.GetAsync(shop.Shop + "/Home/Product?price=100")).Body);
        // The extra query value becomes a custom property of the product models in
        // HomeController.Product, and with it the same price of 100 shows 9 instead of 6.
        Assert.Contains("Μέχρι και 9 άτοκες δόσεις", (await _browser.GetAsync(shop.Shop + "/Home/Product?price=100&NcMaxInstallments=9")).Body);

        // Reconfigures to a single step of 100 and checks a product at 50, which is below it.
        await shop.ConfigureCardLinkAsync(_browser, steps: "100");
        Assert.DoesNotContain("installments", (await _browser.GetAsync(shop.Shop + "/Home/Product?price=50")).Body);
    }

    [Fact]
    public async Task PayPostsTheSignedFieldsWithTheInstallmentsToTheBank()
    {
        var (bankPage, signed) = await PayAtBankAsync();

        Assert.Equal(HttpStatusCode.OK, bankPage.Status);
        // The bank page echoes the installment count it received, here the default "3" from
        // PayAtBankAsync.
        Assert.Contains("Instalments: 3", bankPage.Body);
        Assert.Equal("302.00", signed["orderAmount"]);
        Assert.Equal("1", signed["trType"]);
        Assert.Equal("GR", signed["billCountry"]);
        Assert.Equal("buyer@example.com", signed["payerEmail"]);
    }

    [Fact]
    public async Task OneTimePaymentSendsNoInstallments()
    {
        var (_, signed) = await PayAtBankAsync("Χωρίς Δόσεις");
        // The no-installments choice still sends both installment fields, with empty values; the
        // dictionary indexer would throw if either were left out.
        Assert.Equal("", signed["extInstallmentperiod"]);
        Assert.Equal("", signed["extInstallmentoffset"]);
    }

    [Fact]
    public async Task BankConfirmationMarksTheOrderPaid()
    {
        var (bankPage, _) = await PayAtBankAsync();
        // Submitting the bank page's first form posts the bank's reply back to the shop, and
        // following the shop's redirect lands on the completed order.
        var completed = await _browser.FollowAsync(await _browser.SubmitAsync(bankPage));

        Assert.Equal("Paid", completed.Text("status"));
        Assert.Contains("Η τράπεζα ολοκλήρωσε την συναλλαγή με paymentRef", completed.Body);
        Assert.Contains("Bank Digest:", completed.Body);
    }

    [Fact]
    public async Task ConfirmationWithAChangedDigestOrForAnUnknownOrderGoesHomeAndLeavesTheOrder()
    {
        var (bankPage, _) = await PayAtBankAsync();
        var (action, reply) = bankPage.Form();
        // An altered digest no longer matches the signed reply, so the shop must send the browser
        // to the root and leave the order untouched.
        reply["digest"] = "changed";

        Assert.Equal("/", (await _browser.PostAsync(action, reply)).Location);
        // The orderid field carries the order id after a three-character prefix, so [3..] turns
        // "abc12" into "12" for the order URL.
        var order = await _browser.GetAsync(shop.Shop + "/checkout/completed/" + reply["orderid"][3..]);
        Assert.Equal("Pending", order.Text("status"));
        Assert.DoesNotContain("Digest: changed", order.Body);

        // An orderid whose number matches no order is also sent to the root.
        reply["orderid"] = "abc999999";
        Assert.Equal("/", (await _browser.PostAsync(action, reply)).Location);
    }

    [Fact]
    public async Task CancelAtTheBankVoidsTheOrderWithTheBankMessage()
    {
        var (bankPage, _) = await PayAtBankAsync();
        // Form(1) is the bank page's second form, the cancel reply, read before it is submitted so
        // that it can be replayed below.
        var (_, reply) = bankPage.Form(1);

        var page = await _browser.SubmitAsync(bankPage, 1);
        Assert.Contains("could not be paid", page.Body);
        var order = await _browser.GetAsync(shop.Shop + "/checkout/completed/" + reply["orderid"][3..]);
        Assert.Equal("Voided", order.Text("status"));
        Assert.Contains("Bank Message : Canceled by the customer", order.Body);

        // Replaying the cancel with a changed message, and calling CancelOrder with no fields at
        // all, both end at the root.
        reply["message"] = "changed";
        Assert.Equal("/", (await _browser.PostAsync(shop.Shop + "/Plugins/PaymentCardLink/NComplete", reply)).Location);
        Assert.Equal("/", (await _browser.GetAsync(shop.Shop + "/Plugins/PaymentCardLink/CancelOrder")).Location);
    }

    [Fact]
    public async Task GetLicenceIsRefusedAndTheMethodStaysHidden()
    {
        var licence = await _browser.GetAsync(shop.Shop + "/Admin/PaymentCardLink/GetLicence");
        Assert.Equal(HttpStatusCode.OK, licence.Status);
        // GetLicence answers 200 with a JSON array of strings, yet CardLink stays out of the
        // checkout afterwards.
        Assert.StartsWith("[\"", licence.Body);
        await _browser.PostAsync(shop.Shop + "/Home/AddToCart", new() { ["price"] = "10" });
        Assert.DoesNotContain("CardLink", (await _browser.GetAsync(shop.Shop + "/Home/Checkout")).Body);
    }
}
