/*
 * Redirection payment method for nopCommerce. The constructor fixes a licence type from the store
 * URL and the activation code, and HidePaymentMethodAsync hides the method at checkout when that
 * type is Error. ProcessPaymentAsync does nothing; once the order is placed,
 * PostProcessPaymentAsync posts a JSON order to the gateway, records the returned payment id in a
 * private order note, and redirects the customer to the hosted page or to the plugin's error page.
 * RefundAsync posts a refund against the order's stored transaction id, and install and uninstall
 * manage the settings and locale resources.
 */
using Microsoft.AspNetCore.Http;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Web;

namespace Nop.Plugin.Payments.Nexi
{
    /// <summary>
    /// Nexi payment processor
    /// </summary>
    public class NexiPaymentProcessor : BasePlugin, IPaymentMethod
    {
        #region Fields

        /// <summary>
        /// SKU and version go into MyCrypto.Check together with the store domain, so changing
        /// either one changes which activation code matches.
        /// </summary>
        private readonly string ModuleSku = "NC-SW-018";
        private readonly string Ver = "4.9";
        private readonly NexiPaymentSettings _NexiPaymentSettings;
        private readonly ISettingService _settingService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IWebHelper _webHelper;
        private readonly ILocalizationService _localizationService;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly ILanguageService _languageService;
        private readonly IOrderService _orderService;

        public static int _retries = 0;
        /// <summary>
        /// Set once in the constructor and read by HidePaymentMethodAsync, so a new activation code
        /// counts only for instances built after it is saved.
        /// </summary>
        LicType _LicenceType;
        /// <summary>
        /// Both are replaced on every PostProcessPaymentAsync call and hold the last request this
        /// instance sent.
        /// </summary>
        public RestClient _restClient;
        public RestRequest _restRequest;

        #endregion

        #region Ctor

        public NexiPaymentProcessor(NexiPaymentSettings NexiPaymentSettings,
            ISettingService settingService,
            IHttpContextAccessor httpContextAccessor,
            IWebHelper webHelper,
            ILocalizationService localizationService, 
            IOrderTotalCalculationService orderTotalCalculationService, 
            ILanguageService languageService, 
            IOrderService orderService)
        {           
            this._NexiPaymentSettings = NexiPaymentSettings;
            this._settingService = settingService;
            this._httpContextAccessor = httpContextAccessor;
            this._webHelper = webHelper;
            this._localizationService = localizationService;
            this._orderTotalCalculationService = orderTotalCalculationService;
            this._languageService = languageService;
            this._orderService = orderService;

            // Runs on every construction; the store location goes through ExtractDomain, so a URL
            // that Uri cannot parse makes construction throw, and a null activation code simply
            // yields Error.
            _LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(),
                 ModuleSku, Ver, _NexiPaymentSettings.ActivationCode);

        }

        #endregion


        #region Utilities

        /// <summary>
        /// Uses the same grouped MD5 format as MyCrypto.crypto2Hash, but appends the fixed suffix
        /// "Nexi_module" in place of a SKU and version; the first 12 hex digits become
        /// "XXXX-XXXX-XXXX".
        /// </summary>
        private string crypto2Hash(string text2hash)
        {
            text2hash = text2hash + "Nexi_module";

            byte[] arrbytHashValue;

            byte[] arrbytHashingBytes = System.Text.Encoding.ASCII.GetBytes(text2hash);
            System.Security.Cryptography.HashAlgorithm oHash;
            oHash = new System.Security.Cryptography.MD5CryptoServiceProvider();

            arrbytHashValue = oHash.ComputeHash(arrbytHashingBytes);
            string hashCode = ByteArrayToString(arrbytHashValue).Substring(0, 12);
            return hashCode.Substring(0, 4) + "-" + hashCode.Substring(4, 4) + "-" + hashCode.Substring(8, 4);
        }
        /// <summary>
        /// Two uppercase hex digits per byte, as in MyCrypto.
        /// </summary>
        private string ByteArrayToString(byte[] arrInput)
        {
            int i;
            System.Text.StringBuilder sOutput = new System.Text.StringBuilder(arrInput.Length);
            for (i = 0; i <= arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        /// <summary>
        /// SHA-1 over the UTF-8 bytes, Base64-encoded, so 20 bytes become 28 characters; any
        /// exception, such as one from a null str, yields an empty string.
        /// </summary>
        public static string HashCode(string str)
        {
            string hash = "";
            try
            {
                var sha1 = SHA1.Create();
                UTF8Encoding encoder = new UTF8Encoding();
                Byte[] bytes = encoder.GetBytes(str);
                hash = Convert.ToBase64String(sha1.ComputeHash(bytes));
            }
            catch (Exception)
            {
            }
            return hash;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Process a payment
        /// </summary>
        /// <param name="processPaymentRequest">Payment info required for an order processing</param>
        /// <returns>Process payment result</returns>
        public Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest)
        {            
            // Because this is a redirection method, nothing is charged here; the empty result lets
            // the order be placed, and PostProcessPaymentAsync makes the gateway call.
            return Task.FromResult(new ProcessPaymentResult());
        }

        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            // The admin route is appended straight to the store location, the same way the
            // callback URLs in PostProcessPaymentAsync are built.
            return _webHelper.GetStoreLocation() + "Admin/PaymentNexi/Configure";
        }
   
        public async Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest)
        {
            OrderClass orderClass = new OrderClass();
            var order = postProcessPaymentRequest.Order;

            // The amount is sent in minor units, and the cast drops any fraction: 19.99 → "1999",
            // 10.005 → "1000".
            var orderTotal = ((long)(order.OrderTotal * 100)).ToString();
            // Guid.Parse throws FormatException for a key that is not a GUID; ToString then turns
            // a valid key into lower-case hyphenated form before it is sent as X-API-KEY.
            var xapikey = Guid.Parse(_NexiPaymentSettings.ApiKey).ToString();
            // The order GUID is the Correlation-Id here and in RefundAsync, so both calls carry
            // the same value for one order.
            var correlationid = order.OrderGuid.ToString();
            // The language is fixed and goes into both the transaction summary and the payment
            // session; the currency is likewise fixed to EUR whatever the store currency is.
            string language = "grc";
            orderClass.order.orderId = order.Id.ToString();
            orderClass.order.amount = orderTotal;
            orderClass.order.currency = "EUR";
            orderClass.order.transactionSummary.Add(new TransactionSummary
            {
                language = language
            });
            orderClass.paymentSession.amount = orderTotal;
            orderClass.paymentSession.language = language;
            // The gateway sends the customer back to these plugin routes, which are built from the
            // store location.
            orderClass.paymentSession.resultUrl = _webHelper.GetStoreLocation() + "Plugins/PaymentNexi/Success";
            orderClass.paymentSession.cancelUrl = _webHelper.GetStoreLocation() + "Plugins/PaymentNexi/CancelOrder";

            _restClient = new RestClient(_NexiPaymentSettings.BaseURL);
            _restRequest = new RestRequest("orders/hpp", Method.POST);
            _restRequest.AddHeader("Content-Type", "application/json");
            _restRequest.AddHeader("X-API-KEY", xapikey);
            _restRequest.AddHeader("Correlation-Id", correlationid);
            _restRequest.AddJsonBody(orderClass);
            // This is a synchronous call inside the async method; the response body is
            // deserialised into OrderResult.
            var res = _restClient.Execute<OrderResult>(_restRequest);

            // Data is null when the call failed or the body could not be deserialised, and the
            // thrown exception carries only the HTTP status description.
            if (res.Data == null)
            {
                throw new Exception(res.StatusDescription);
            }

            // A non-empty securityToken is taken as success, and hostedPage must then be an
            // absolute URL or new Uri throws.
            if (!string.IsNullOrEmpty(res.Data.securityToken))
            {                
                Uri myUri = new Uri(res.Data.hostedPage);
                // paymentid is read from the hosted page's query string; if it is absent the value
                // is null and the note reads "Nexi paymentid=".
                var paymentId = HttpUtility.ParseQueryString(myUri.Query).Get("paymentid");

                OrderNote orderNote = new OrderNote
                {
                    OrderId = order.Id,
                    CreatedOnUtc = DateTime.UtcNow,
                    DisplayToCustomer = false,
                    Note = "Nexi paymentid=" + paymentId
                };
                // The note is saved before the redirect, so the payment id is recorded even if the
                // customer never comes back.
                await _orderService.InsertOrderNoteAsync(orderNote);

                _httpContextAccessor.HttpContext.Response.Redirect(res.Data.hostedPage);

            }
            else
            {                                
                // The first warning is used if there is one; otherwise the raw response body is
                // URL-encoded as the error page's message, and the order id is added to the same
                // query string.
                if (res.Data.warnings != null && res.Data.warnings.Count > 0)
                    _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation() + "Plugins/PaymentNexi/Error?message=" + HttpUtility.UrlEncode(res.Data.warnings[0]?.ToString()) + " &OrderId=" + order.Id.ToString());
                else
                    _httpContextAccessor.HttpContext.Response.Redirect(_webHelper.GetStoreLocation() + "Plugins/PaymentNexi/Error?message=" + HttpUtility.UrlEncode(res.Content) + " &OrderId=" + order.Id.ToString());
                
            }           

        }

        /// <summary>
        /// Gets a value indicating whether capture is supported
        /// </summary>
        public bool SupportCapture => false;

        /// <summary>
        /// Gets a value indicating whether partial refund is supported
        /// </summary>
        public bool SupportPartiallyRefund => true;

        /// <summary>
        /// Gets a value indicating whether refund is supported
        /// </summary>
        public bool SupportRefund => true;

        /// <summary>
        /// Gets a value indicating whether void is supported
        /// </summary>
        public bool SupportVoid => false;

        /// <summary>
        /// Gets a recurring payment type of payment method
        /// </summary>
        public RecurringPaymentType RecurringPaymentType => RecurringPaymentType.NotSupported;

        /// <summary>
        /// Gets a payment method type
        /// </summary>
        public PaymentMethodType PaymentMethodType => PaymentMethodType.Redirection;

        /// <summary>
        /// Gets a value indicating whether we should display a payment information page for this plugin
        /// </summary>
        public bool SkipPaymentInfo => false;

        /// <summary>
        /// Gets a payment method description that will be displayed on checkout pages in the public store
        /// </summary>
        public async Task<string> GetPaymentMethodDescriptionAsync()
        {
            return await _localizationService.GetResourceAsync("Plugins.Payments.Nexi.Fields.PaymentMethodDescription");
        }

        /// <summary>
        /// Capture
        /// </summary>
        /// <param name="capturePaymentRequest">Capture payment request</param>
        /// <returns>Capture payment result</returns>
        public Task<CapturePaymentResult> CaptureAsync(CapturePaymentRequest capturePaymentRequest)
        {
            // SupportCapture is false, so this method only reports an error.
            var result = new CapturePaymentResult { Errors = new[] { "Capture method not supported" } };
            return Task.FromResult(result);
        }

        /// <summary>
        /// Gets additional handling fee
        /// </summary>
        /// <returns>Additional handling fee</returns>
        public async Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart)
        {
            return await _orderTotalCalculationService.CalculatePaymentAdditionalFeeAsync(cart,_NexiPaymentSettings.AdditionalFee, false);
        }

        /// <summary>
        /// Refunds a payment
        /// </summary>
        /// <param name="refundPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public async Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest)
        {

            // The gateway operation id is read from the order's AuthorizationTransactionId, so the
            // refund targets whatever id is stored there.
            var operationId = refundPaymentRequest.Order.AuthorizationTransactionId;
            var correlationid = refundPaymentRequest.Order.OrderGuid.ToString();
            // A zero or negative AmountToRefund falls back to the full order total; e.g. 0 on a
            // 50.00 order refunds "5000" minor units.
            decimal refundValue = refundPaymentRequest.AmountToRefund > 0 ? refundPaymentRequest.AmountToRefund : refundPaymentRequest.Order.OrderTotal;

            // The full endpoint URL is given to the client, so the RestRequest carries no resource
            // path of its own.
            var client = new RestClient(_NexiPaymentSettings.BaseURL + "/operations/" + operationId + "/refunds");
            var request = new RestRequest( Method.POST);

            request.AddHeader("content-type", "application/json");
            request.AddHeader("Correlation-Id", correlationid);
            // Each call creates a new Idempotency-Key, so every invocation reaches the gateway as
            // a separate refund request.
            request.AddHeader("Idempotency-Key", Guid.NewGuid().ToString());
            // Here the key is sent as stored, without the Guid.Parse normalisation used in
            // PostProcessPaymentAsync.
            request.AddHeader("X-API-KEY", _NexiPaymentSettings.ApiKey);

            // The amount uses the same truncating minor-unit conversion as the order, and the
            // currency is again fixed to EUR.
            Refund refundData = new Refund
            {
                amount = ((long)(refundValue * 100)).ToString(),
                currency = "EUR",
                description = $"Refund for order {refundPaymentRequest.Order.Id}"
            };
            request.AddJsonBody(refundData);
            IRestResponse response = client.Execute(request);

            // IsSuccessful means the transport completed with a 2xx status; the response body is
            // not inspected.
            if (response.IsSuccessful)
            {               
                // The new status follows the request's IsPartialRefund flag; the amounts are not
                // compared.
                var status = refundPaymentRequest.IsPartialRefund ? PaymentStatus.PartiallyRefunded : PaymentStatus.Refunded;
                // A private note, in Greek, states the refunded amount and is followed by the raw
                // gateway response.
                OrderNote orderNote = new OrderNote
                {
                    OrderId = refundPaymentRequest.Order.Id,
                    CreatedOnUtc = DateTime.UtcNow,
                    DisplayToCustomer = false,
                    Note = $"Έγινε επιστροφή χρημάτων {refundValue}\n" + response.Content
                };
                await _orderService.InsertOrderNoteAsync(orderNote);

                return new RefundPaymentResult { NewPaymentStatus = status };

            }
            else
            {
                // The raw response body becomes the only error message returned.
                var result = new RefundPaymentResult { Errors = new[] { response.Content } };
                return result;
            }


        }

        /// <summary>
        /// Voids a payment
        /// </summary>
        /// <param name="voidPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public Task<VoidPaymentResult> VoidAsync(VoidPaymentRequest voidPaymentRequest)
        {
            var result = new VoidPaymentResult { Errors = new[] { "Void method not supported" } };
            return Task.FromResult(result);
        }

        /// <summary>
        /// Process recurring payment
        /// </summary>
        /// <param name="processPaymentRequest">Payment info required for an order processing</param>
        /// <returns>Process payment result</returns>
        public Task<ProcessPaymentResult> ProcessRecurringPaymentAsync(ProcessPaymentRequest processPaymentRequest)
        {
            var result = new ProcessPaymentResult { Errors = new[] { "Recurring payment not supported" } };
            return Task.FromResult(result);
        }

        /// <summary>
        /// Cancels a recurring payment
        /// </summary>
        /// <param name="cancelPaymentRequest">Request</param>
        /// <returns>Result</returns>
        public Task<CancelRecurringPaymentResult> CancelRecurringPaymentAsync(CancelRecurringPaymentRequest cancelPaymentRequest)
        {
            var result = new CancelRecurringPaymentResult { Errors = new[] { "Recurring payment not supported" } };
            return Task.FromResult(result);
        }

        /// <summary>
        /// Checks if an order can be re-ordered
        /// </summary>
        /// <param name="order">Order</param>
        /// <returns>A task that represents the asynchronous operation</returns>
        public Task<bool> CanRePostProcessPaymentAsync(Order order)
        {
            if (order == null)
                throw new ArgumentNullException(nameof(order));

            // Re-posting is refused for 5 seconds after the order is created: an order created 3 s
            // ago gives false, and one created 6 s ago gives true.
            if ((DateTime.UtcNow - order.CreatedOnUtc).TotalSeconds < 5)
                return Task.FromResult(false);
            else
                return Task.FromResult(true);
        }


        /// <summary>
        /// Gets a list of validating errors on the Payment form
        /// Here you can check whatever you need from your Payment provider's fields
        /// When an Errors List is returned your checkout will not proceed to the next step
        /// </summary>
        /// <param name="form">Form</param>
        /// <returns>List of validating errors</returns>
        public Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form)
        {
            // The form has no fields to validate, so the empty list lets checkout proceed.
            return Task.FromResult<IList<string>>(new List<string>());
        }
        /// <summary>
        /// Get the Payment information Class with parameters from the form , for example creditcard number for Authorize.net or Paymentid
        /// for Paypal
        /// </summary>
        /// <param name="form">Form</param>
        /// <returns>Payment info holder</returns>
        public Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form)
        {
            // Nothing is read from the form, since card data is entered on the gateway's hosted
            // page.
            ProcessPaymentRequest processPaymentRequest = new ProcessPaymentRequest();

            return Task.FromResult(processPaymentRequest);
        }

        public string GetPublicViewComponentName()
                => "PaymentNexi";

        public Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart)
        {
            // Only an Error licence hides the method; Full, Trial, Demo and Free all leave it
            // visible.
            return Task.FromResult(_LicenceType==LicType.Error) ;
        }

        public override async Task InstallAsync()
        {


            // These defaults are saved as one settings object; AdditionalFee is left at its
            // default of 0.
            var settings = new NexiPaymentSettings
            {
                CaptureType = TransactMode.Implicit,
                ActivationCode = "0000-0000-0000",
                BaseURL = "https://stg-ta.nexigroup.com/api/phoenix-0.0/psp/api/v1",
                ApiKey = "00000000-0000-0000-0000-000000000000"
            };
            await _settingService.SaveSettingAsync(settings);

            // Looks for the first language with culture el-GR; -1 means none was found.
            var allLanguages = await _languageService.GetAllLanguagesAsync();
            int greekLang = -1;
            foreach (var item in allLanguages)
            {
                if (item.LanguageCulture == "el-GR")
                {
                    greekLang = item.Id;
                    break;
                }
            }

            // The English texts all share the Plugins.Payments.Nexi prefix, which UninstallAsync
            // removes in a single call.
            await _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
            {
                ["Plugins.Payments.Nexi.Fields.PaymentMethodDescription"] = "Pay With Credit / Debit Card",
                ["Plugins.Payments.Nexi.Fields.AdditionalFee"] = "Extra fee",
                ["Plugins.Payments.Nexi.Fields.AdditionalFee.Hint"] = "Enter additional fee to charge your customers.",

                ["Plugins.Payments.Nexi.Fields.TransactMode"] = "Implicit/Explicit",
                ["Plugins.Payments.Nexi.Fields.TransactMode.Hint"] = "Specify transaction mode.",

                ["Plugins.Payments.Nexi.Fields.ApiKey"] = "X-API-KEY",
                ["Plugins.Payments.Nexi.Fields.ApiKey.Hint"] = "Unique Number That is Given to You From the Bank X-API-KEY",
               
                ["Plugins.Payments.Nexi.Fields.RedirectionTip"] = "You Will redirect to Viva Wallet Payment Server to complete the payment.",
                ["Plugins.Payments.Nexi.Fields.BaseURL"] = "Redirect URL",

                ["Plugins.Payments.Nexi.Fields.ActivationCode"] = "Activation Code",
                ["Plugins.Payments.Nexi.Fields.ActivationCode.Hint"] = "Please enter the activation code , if you dont have please mail to us or call +302100000000/+306900000000",

                ["Plugins.Payments.Nexi.Info.ConfigureInfo"] = "You must provide some information in Nexi.com , see below all the required fields",
                ["Plugins.Payments.Nexi.Info.ErrorMessage"] = "<h2>Unfortunately, your order could not be completed by the bank.</h2><br /><br /><b>This may be due to the card details you entered.</b><br /><b>Wait a minute and try again by clicking on the details of your order and choosing a refund again.</b>",



            });

            // The Greek set is written only when that language exists, using greekLang as the
            // language id; it also adds Info.RecurringInfo, which the English set lacks.
            if (greekLang > 0)
            {

                await _localizationService.AddOrUpdateLocaleResourceAsync(new Dictionary<string, string>
                {
                    ["Plugins.Payments.Nexi.Fields.PaymentMethodDescription"] = "Πληρωμή με πιστωτική ή χρεωστική κάρτα",
                    ["Plugins.Payments.Nexi.Fields.AdditionalFee"] = "Πρόσθετο τελος",
                    ["Plugins.Payments.Nexi.Fields.AdditionalFee.Hint"] = "Enter additional fee to charge your customers.",

                    ["Plugins.Payments.Nexi.Fields.TransactMode"] = "Implicit/Explicit",
                    ["Plugins.Payments.Nexi.Fields.TransactMode.Hint"] = "Specify transaction mode.",

                    ["Plugins.Payments.Nexi.Fields.ApiKey"] = "MerchantID",
                    ["Plugins.Payments.Nexi.Fields.ApiKey.Hint"] = "Unique Number That is Given to You From the Bank",

                    ["Plugins.Payments.Nexi.Fields.RedirectionTip"] = "Τώρα θα σας μεταφέρουμε στον Nexi για να ολοκληρώσετε την συναλλαγή σας.Συμπληρώστε τα στοιχεία της πιστωτικής σας κάρτας , μετά το επόμενο βήμα.Η συναλλαγή αυτή θα γίνει μέσω ασφαλούς διασύνδεσης SSL και δεν διατρέχετε κανέναν κίνδυνο , γιατί η συμπλήρωση των στοιχείων της πιστωτικής σας κάρτας δεν γίνετε στον δικό μας server αλλά απ\u0092 ευθείας στον Server της τράπεζας.",
                    ["Plugins.Payments.Nexi.Fields.BaseURL"] = "Redirect URL",                   

                    ["Plugins.Payments.Nexi.Fields.ActivationCode"] = "Κωδικός Ενεργοποίησης",
                    ["Plugins.Payments.Nexi.Fields.ActivationCode.Hint"] = "Παρακαλώ εισάγετε τον κωδικός ενεργοποίησης για να λειτουργήσει η υπηρεσία/n Αν δεν διαθέτετε κωδικό καλέστε 2100000000/6900000000",

                    ["Plugins.Payments.Nexi.Info.RecurringInfo"] = "Έχετε αγοράσει ένα προϊόν / Υπηρεσία που έχει μια συγκεκριμένη χρονική περίοδο ( Με ημερομηνία λήξης ), μπορείτε στην σελίδα όπου καταχωρείτε τα στοιχεία της πιστωτικής σας κάρτας να αποδεχτείτε τις επαναλαμβανόμενες πληρωμές (όπως φαίνεται στην παραπάνω φωτογραφία ), έτσι δεν θα ανησυχείτε για την λήξη της υπηρεσίας / προϊόντος που αγοράσατε. Θα σας ειδοποιούμε κάθε φορά που θα χρεώνουμε την κάρτα σας μια εβδομάδα πιο πριν.<p><b>Δεν διατρέχετε κανέναν κίνδυνο για τον λόγο ότι τα στοιχεία την επαναλαμβανόμενης πληρωμής μαζί με τα στοιχεία της κάρτας σας αποθηκεύονται στον server της τράπεζας , επίσης έχετε την δυνατότητα να ακυρώσετε τις αυτοματοποιημένες πληρωμές από το ιστορικό των αγορών σας απλά με ένα κλικ</b></p> ",
                    ["Plugins.Payments.Nexi.Info.ConfigureInfo"] = "Για να ρυθμίσετε σωστά αυτόν τον τρόπο πληρωμής θα πρέπει πρώτα να κάνετε τις απαραίτητες ρυθμίσεις στο Nexi.com",
                    ["Plugins.Payments.Nexi.Info.ErrorMessage"] = "<h2>Δυστυχώς η παραγγελία σας δεν μπόρεσε να ολοκληρωθεί από την πλευρά της τράπεζας.</h2><br /><br /><b>Αυτό μπορεί να οφείλετε από τα στοιχεία της κάρτας που καταχωρίσατε.</b><br /><b>Περιμένετε ένα λεπτό και προσπαθήστε ξανά κάνοντας κλικ στις λεπτομέρειες της παραγγελίας σας και επιλέγοντας ξανά πληρωμή.</b>",


                }, greekLang);
            }

            // The base install runs last, after the settings and resources exist.
            await base.InstallAsync();
        }

        public override async Task UninstallAsync()
        {
            // Removes the settings saved at install; the prefix delete that follows clears both
            // language sets.
            await _settingService.DeleteSettingAsync<NexiPaymentSettings>();
            await _localizationService.DeleteLocaleResourcesAsync("Plugins.Payments.Nexi");
            await base.UninstallAsync();
        }

        public Type GetPublicViewComponent()
        {
            return typeof(Components.PaymentNexiViewComponent);
        }


        #endregion
    }
}
