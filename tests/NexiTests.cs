/*
 * Runs the Nexi payment plug-in against the shop and a gateway under shop.Bank: texts and settings
 * on install and uninstall, configuration, checkout visibility, creating the payment at the
 * gateway, the hosted page's pay and cancel buttons, the return pages and refunds. HostedPageAsync
 * saves Nexi's settings, confirms an order and follows the redirect to the gateway's hosted page,
 * whose URL carries the payment id after its "=". PaidOrderAsync pays on that page with its first
 * form and follows back to the order, and RefundAsync posts to the shop's Refund action with the
 * id read from that order page's form.
 */
using System.Net;
using Xunit;

namespace Nop.Plugin.Payments.Tests
{
    [Collection("Shop")]
    public class NexiTests(ShopFixture shop)
    {
        private readonly Browser _browser = new();

        /// <summary>
        /// Confirms an order with Nexi and returns the gateway's hosted page.
        /// </summary>
        private async Task<Page> HostedPageAsync(decimal price = 100)
        {
            await shop.ConfigureNexiAsync(_browser);
            return await _browser.FollowAsync(await shop.ConfirmAsync(_browser, "Payments.Nexi", price));
        }

        private async Task<Page> PaidOrderAsync()
        {
            var completed = await _browser.FollowAsync(await _browser.SubmitAsync(await HostedPageAsync()));
            Assert.Equal("Paid", completed.Text("status"));
            return completed;
        }

        /// <summary>
        /// An empty amount binds to null in HomeController.Refund, which then refunds the whole
        /// OrderTotal and sends it as a full refund.
        /// </summary>
        private Task<Page> RefundAsync(Page order, string amount) =>
            _browser.PostAsync(shop.Shop + "/Home/Refund", new() { ["id"] = order.Form().Fields["id"], ["amount"] = amount });

        [Fact]
        public async Task InstallWritesEnglishAndGreekTextsAndUninstallRemovesThem()
        {
            await _browser.PostAsync(shop.Shop + "/Home/AddToCart", new() { ["price"] = "10" });
            // The checkout text follows the language cookie that /Home/Language sets: English at
            // first, Greek after switching to el-GR.
            Assert.Contains("You Will redirect", (await _browser.GetAsync(shop.Shop + "/Home/Checkout?method=Payments.Nexi")).Body);
            await _browser.GetAsync(shop.Shop + "/Home/Language?culture=el-GR");
            Assert.Contains("Τώρα θα σας μεταφέρουμε στον Nexi", (await _browser.GetAsync(shop.Shop + "/Home/Checkout?method=Payments.Nexi")).Body);

            await _browser.PostAsync(shop.Shop + "/Home/Uninstall", new() { ["systemName"] = "Payments.Nexi" });
            Assert.Contains("Nexi (Payments.Nexi 4.9, Payment methods): not installed", (await _browser.GetAsync(shop.Shop + "/Home/Plugins")).Body);
            // After uninstall, the raw resource key and an ApiKey input with no value show that
            // both the texts and the settings were deleted.
            var configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentNexi/Configure");
            Assert.Contains("Plugins.Payments.Nexi.Fields.ApiKey", configure.Body);
            Assert.Contains("name=\"ApiKey\" />", configure.Body);

            await _browser.PostAsync(shop.Shop + "/Home/Install", new() { ["systemName"] = "Payments.Nexi" });
            configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentNexi/Configure");
            // Reinstalling writes the default ApiKey and the Greek texts back.
            Assert.Contains("name=\"ApiKey\" value=\"00000000-0000-0000-0000-000000000000\"", configure.Body);
            Assert.Contains("Κωδικός Ενεργοποίησης", configure.Body);
        }

        [Fact]
        public async Task ConfigureSavesAndShowsTheValues()
        {
            await shop.ConfigureNexiAsync(_browser, fee: "1.5");
            var configure = await _browser.GetAsync(shop.Shop + "/Admin/PaymentNexi/Configure");
            Assert.Contains("name=\"AdditionalFee\" value=\"1.5\"", configure.Body);
            Assert.Contains($"name=\"ApiKey\" value=\"{ShopFixture.ApiKey}\"", configure.Body);
            Assert.Contains($"name=\"BaseURL\" value=\"{shop.Bank}/nexi\"", configure.Body);
        }

        [Fact]
        public async Task CheckoutHidesTheMethodWithoutLicenceAndShowsItsPaymentInfo()
        {
            await shop.ConfigureNexiAsync(_browser);
            await _browser.PostAsync(shop.Shop + "/Home/AddToCart", new() { ["price"] = "10" });
            // The plain checkout leaves Nexi out for lack of a licence; naming it still renders
            // its payment info with the hidden method field that Confirm reads.
            Assert.DoesNotContain("Nexi", (await _browser.GetAsync(shop.Shop + "/Home/Checkout")).Body);
            var checkout = await _browser.GetAsync(shop.Shop + "/Home/Checkout?method=Payments.Nexi");
            Assert.Contains("<input type=\"hidden\" name=\"method\" value=\"Payments.Nexi\" />", checkout.Body);
            Assert.Contains("You Will redirect", checkout.Body);
        }

        [Fact]
        public async Task PayCreatesTheOrderAtTheGatewayAndNotesThePaymentId()
        {
            await shop.ConfigureNexiAsync(_browser, fee: "1.5");
            var confirm = await shop.ConfirmAsync(_browser, "Payments.Nexi", 100);
            // Confirm answers with a redirect to the gateway's hosted page, and the payment id is
            // the part of that URL after "=".
            Assert.StartsWith(shop.Bank + "/nexi/hpp?paymentid=", confirm.Location);
            var paymentId = confirm.Location.Split('=')[1];
            // The order total is 100 plus the 1.5 fee, 101.50, which the gateway shows as 10150
            // cents.
            Assert.Contains("10150 cents EUR", (await _browser.FollowAsync(confirm)).Body);

            // Following the confirm again fetches the hosted page anew; paying there returns to
            // the order, whose note and transaction field both carry the same payment id.
            var completed = await _browser.FollowAsync(await _browser.SubmitAsync(await _browser.FollowAsync(confirm)));
            Assert.Contains($"Nexi paymentid={paymentId}", completed.Body);
            Assert.Equal(paymentId, completed.Text("transaction"));
        }

        [Fact]
        public async Task AGatewayWarningLeadsToTheErrorPage()
        {
            // A price of 0 makes the gateway refuse the amount, and the plug-in shows its own
            // error page together with the gateway's warning.
            var error = await HostedPageAsync(0);
            Assert.Contains("Amount 0 is not a positive number of cents", error.Body);
            Assert.Contains("Unfortunately, your order could not be completed by the bank.", error.Body);
        }

        [Fact]
        public async Task AWrongApiKeyIsRefusedByTheGateway()
        {
            // A random key that the gateway does not know; its refusal comes back HTML-encoded in
            // the page, hence the decode.
            await shop.ConfigureNexiAsync(_browser, apiKey: Guid.NewGuid().ToString());
            var page = await _browser.FollowAsync(await shop.ConfirmAsync(_browser, "Payments.Nexi", 100));
            Assert.Contains("Invalid X-API-KEY", WebUtility.HtmlDecode(page.Body));
        }

        [Fact]
        public async Task SuccessWithoutAnExecutedPaymentNotesItAndShowsNComplete()
        {
            var hosted = await HostedPageAsync();
            // The second form cancels at the gateway; Success is then called by hand with that
            // payment id, and since nothing was executed the plug-in notes the CANCELED state on
            // the order and links to it.
            await _browser.SubmitAsync(hosted, 1);
            var success = await _browser.GetAsync(shop.Shop + "/Plugins/PaymentNexi/Success?paymentid=" + hosted.Url.Split('=')[1]);
            Assert.Contains("CANCELED", success.Body);
            Assert.Contains("Customer return without pay CANCELED", (await _browser.GetAsync(shop.Shop + success.OrderLink)).Body);

            // A payment id the shop has no order for is answered with "No order ID".
            Assert.Contains("No order ID", (await _browser.GetAsync(shop.Shop + "/Plugins/PaymentNexi/Success?paymentid=999999")).Body);
        }

        [Fact]
        public async Task CancelAtTheGatewayNotesTheReturnAndShowsNComplete()
        {
            var cancelled = await _browser.FollowAsync(await _browser.SubmitAsync(await HostedPageAsync(), 1));
            Assert.Contains("CANCELED", cancelled.Body);
            var order = await _browser.GetAsync(shop.Shop + cancelled.OrderLink);
            // Coming back from a cancel only adds a note, so the order stays Pending.
            Assert.Equal("Pending", order.Text("status"));
            Assert.Contains("Customer return without pay", order.Body);
        }

        [Fact]
        public async Task PostedNCompleteMarksAnExecutedPaymentPaid()
        {
            var hosted = await HostedPageAsync();
            var paymentId = hosted.Url.Split('=')[1];
            // Pays at the gateway but ignores the redirect, then posts the payment id to NComplete
            // directly; because the payment was executed, the order takes that id as its
            // transaction.
            await _browser.SubmitAsync(hosted);
            var completed = await _browser.FollowAsync(await _browser.PostAsync(shop.Shop + "/Plugins/PaymentNexi/NComplete", new() { ["paymentid"] = paymentId }));
            Assert.Equal(paymentId, completed.Text("transaction"));
        }

        [Fact]
        public async Task FullRefundRefundsAndPartialRefundPartiallyRefunds()
        {
            // The empty amount refunds the whole 100 and sets Refunded; a second paid order is
            // then used for the partial refunds.
            var refunded = await RefundAsync(await PaidOrderAsync(), "");
            Assert.Equal("Refunded", refunded.Text("status"));
            Assert.Contains("Έγινε επιστροφή χρημάτων 100", refunded.Body);

            var order = await PaidOrderAsync();
            var partial = await RefundAsync(order, "40");
            Assert.Equal("PartiallyRefunded", partial.Text("status"));
            Assert.Contains("Έγινε επιστροφή χρημάτων 40", partial.Body);

            // a second partial refund is a new refund at the gateway
            Assert.Contains("Έγινε επιστροφή χρημάτων 30", (await RefundAsync(order, "30")).Body);
            // Of 100, refunds of 40 and 30 leave 30, so asking for 40 more is refused by the
            // gateway (4000 against 3000 cents), and the status stays PartiallyRefunded because
            // Refund copies the new status only on success.
            var refused = await RefundAsync(order, "40");
            Assert.Equal("PartiallyRefunded", refused.Text("status"));
            Assert.Contains("Refund of 4000 cents is not within the 3000 cents left", refused.Body);
        }

        [Fact]
        public async Task GetLicenceIsRefusedAndTheMethodStaysHidden()
        {
            await shop.ConfigureNexiAsync(_browser);
            // Unlike the CardLink test, this saves the settings first, so the method stays hidden
            // even when configured.
            var licence = await _browser.GetAsync(shop.Shop + "/Admin/PaymentNexi/GetLicence");
            Assert.StartsWith("[\"", licence.Body);
            await _browser.PostAsync(shop.Shop + "/Home/AddToCart", new() { ["price"] = "10" });
            Assert.DoesNotContain("Nexi", (await _browser.GetAsync(shop.Shop + "/Home/Checkout")).Body);
        }
    }
}
