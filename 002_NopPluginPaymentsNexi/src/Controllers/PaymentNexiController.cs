/*
 * Handles admin configuration, customer returns from the Nexi gateway, and licence checks for the
 * payment plugin. Configure reads and writes NexiPaymentSettings, and its BaseURL and ApiKey then
 * drive every gateway call. Success, NComplete and CancelOrder share one path. Each finds the
 * order through an order note reading "Nexi paymentid={paymentid}", queries the gateway's order
 * resource, and picks the operation whose id equals the payment id. Only an EXECUTED operation
 * marks the order paid. Licence state lives in _LicenceType, which is set at construction from the
 * saved activation code and reset by CheckLicence and GetLicence through MyCrypto.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Services.Configuration;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Plugin.Payments.Nexi.Models;

using Nop.Services.Payments;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Data;
using Nop.Core.Domain.Logging;
using System.Threading.Tasks;
using System.Security.Cryptography;
using RestSharp.Authenticators;
using System.Web;
using System.Net;
using Microsoft.AspNetCore.Http;
using Nop.Core.Domain.Orders;
using System.IO;
using RestSharp;

namespace Nop.Plugin.Payments.Nexi.Controllers
{
    public class PaymentNexiController : BasePaymentController
    {
        private readonly ISettingService _settingService;
        private readonly NexiPaymentSettings _NexiPaymentSettings;
        private readonly IOrderService _orderService;
        private readonly IOrderProcessingService _orderProcessingService;
        private readonly IWebHelper _webHelper;
        private readonly INotificationService _notificationService;
        private readonly IRepository<OrderNote> _orderNoteRepository;
        private readonly ILogger _logger;
        /// <summary>
        /// ModuleSku, Ver and ModuleCreation identify the module to MyCrypto.Check and to the
        /// licence request built in GetLicence.
        /// </summary>
        private readonly string ModuleSku = "NC-SW-018";
        private readonly string Ver = "4.9";
        private readonly DateTime ModuleCreation = new DateTime(2026, 1, 1);

        /// <summary>
        /// Current licence state; written by the constructor, CheckLicence and GetLicence, and read
        /// by the switch in CheckLicence.
        /// </summary>
        LicType _LicenceType;

        public PaymentNexiController(ISettingService settingService,
            NexiPaymentSettings NexiPaymentSettings,
            IOrderService orderService,
            IOrderProcessingService orderProcessingService,
            IWebHelper webHelper,
            INotificationService notificationService,
            IRepository<OrderNote> orderNoteRepository,
             ILogger logger
            )
        {
            this._settingService = settingService;
            this._NexiPaymentSettings = NexiPaymentSettings;
            this._orderService = orderService;
            this._orderProcessingService = orderProcessingService;
            this._webHelper = webHelper;
            this._notificationService = notificationService;
            // The licence is evaluated on every construction, so each request re-checks the saved
            // ActivationCode against the current store location.
            this._LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, _NexiPaymentSettings.ActivationCode);
            _orderNoteRepository = orderNoteRepository;
             _logger = logger;
        }

        [Area(AreaNames.ADMIN)]
        [AuthorizeAdmin]
        public virtual async Task<IActionResult> Configure()
        {
            var model = new ConfigurationModel();
            // The enum is exposed as an int so the view can bind a drop-down whose options come
            // from TransactModeValues.
            model.TransactModeId = Convert.ToInt32(_NexiPaymentSettings.CaptureType);
            model.AdditionalFee = _NexiPaymentSettings.AdditionalFee;
            model.ApiKey = _NexiPaymentSettings.ApiKey;
            model.TransactModeValues = await _NexiPaymentSettings.CaptureType.ToSelectListAsync();
            // AuthenticationOK receives the raw saved code, while ActivationCode is replaced below
            // by whatever CheckLicence returns.
            model.AuthenticationOK = _NexiPaymentSettings.ActivationCode;
            model.ActivationCode = _NexiPaymentSettings.ActivationCode;
            // An empty stored BaseURL is shown as the built-in gateway address, so saving the form
            // without editing it persists that default.
            if (!string.IsNullOrEmpty(_NexiPaymentSettings.BaseURL))
            {
                model.BaseURL = _NexiPaymentSettings.BaseURL;
            }
            else model.BaseURL = "https://xpay.nexigroup.com/api/phoenix-0.0/psp/api/v1";
            // This also refreshes _LicenceType and queues a notification describing the licence
            // state; an unrecognised state yields the placeholder code instead of the key.
            model.ActivationCode = CheckLicence(_NexiPaymentSettings.ActivationCode);

            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/Configure.cshtml", model);
        }

        [HttpPost]
        [AuthorizeAdmin]
        [Area(AreaNames.ADMIN)]
        public virtual async Task<IActionResult> Configure(ConfigurationModel model)
        {
            // On validation failure the page is rebuilt from the stored settings, so the posted
            // values are discarded rather than redisplayed.
            if (!ModelState.IsValid)
                return await  Configure();

            //save settings
            _NexiPaymentSettings.CaptureType = (TransactMode)model.TransactModeId;
            _NexiPaymentSettings.AdditionalFee = model.AdditionalFee;
            _NexiPaymentSettings.ApiKey = model.ApiKey;
            _NexiPaymentSettings.BaseURL = model.BaseURL;
            _NexiPaymentSettings.ActivationCode = model.ActivationCode;

            // Settings are persisted before the view is returned; _LicenceType is not recomputed
            // here, so a new ActivationCode is evaluated when the next controller is constructed.
            _settingService.SaveSetting(_NexiPaymentSettings);
            // The posted model carries no option list, so it is rebuilt before the form is
            // redisplayed.
            model.TransactModeValues = await _NexiPaymentSettings.CaptureType.ToSelectListAsync();

            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/Configure.cshtml", model);
        }
        /// <summary>
        /// Return endpoint for a customer coming back from the gateway; paymentid is the gateway
        /// operation id, e.g. 12345 matches the note "Nexi paymentid=12345" and the operation whose
        /// OperationId is "12345".
        /// </summary>
        public async Task<IActionResult> Success(long paymentid)
        {
            var id = 0;
            // The note text must match exactly; if several notes match, the first order id
            // returned is used.
            var orderIds = _orderNoteRepository.Table.Where(notes => notes.Note == $"Nexi paymentid={paymentid}").Select(notes => notes.OrderId);
            // With no matching note the payment cannot be tied to an order, so a warning is logged
            // and the error view is shown without contacting the gateway.
            if (!orderIds.Any())
            {
                _logger.InsertLog(LogLevel.Warning, "Nexi return without orderid", "");
                return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { ErrorMsg = "No order ID" });
            }
            id = orderIds.FirstOrDefault();
            var order = await _orderService.GetOrderByIdAsync(id);
            if (order != null)
            {
                // The gateway is queried with the store's order id, not the payment id; the
                // payment id is used only below to pick the operation.
                RestClient client = new RestClient(_NexiPaymentSettings.BaseURL + $"/orders/{id}");
                var request = new RestRequest(Method.GET);


                // The order GUID is sent as the correlation header and the configured key as
                // X-API-KEY.
                request.AddHeader("Correlation-Id", order.OrderGuid.ToString());
                request.AddHeader("X-API-KEY", _NexiPaymentSettings.ApiKey);
                IRestResponse<PaymentResult> response = client.Execute<PaymentResult>(request);
                if (response.IsSuccessful)
                {
                    // Only the operation for this payment counts; other operations on the same
                    // order are ignored.
                    var operation = response.Data.Operations.FirstOrDefault(c => c.OperationId == paymentid.ToString());
                    if (operation != null  && operation.OperationResult == "EXECUTED")
                    {
                        // This is awaited, so the order is marked paid and its
                        // AuthorizationTransactionId saved before the redirect is issued.
                        await Task.Run(async () =>
                        {
                            await _orderProcessingService.MarkOrderAsPaidAsync(order);
                            order.AuthorizationTransactionId = paymentid.ToString();
                            await _orderService.UpdateOrderAsync(order);
                        });
                        return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
                       

                    }
                    else
                    {
                        // Any other outcome, including no matching operation, leaves the order
                        // unpaid and adds a note hidden from the customer, with the operation
                        // result appended when one exists.
                        var orderNote = new OrderNote() { CreatedOnUtc = DateTime.UtcNow, OrderId = order.Id, DisplayToCustomer = false,
                            Note= "Customer return without pay "+ operation?.OperationResult };
                        await Task.Run(async () =>
                        {
                            await _orderService.InsertOrderNoteAsync(orderNote);
                        });

                    }
                    // The operation result, or null when none matched, becomes the error message
                    // in the view.
                    return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id , ErrorMsg=operation?.OperationResult});

                }

            }
            // Reached when the order is missing or the gateway call is unsuccessful; the view gets
            // the order id with no error message.
            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id });

        }

        /// <summary>
        /// POST variant of Success with the same lookup and payment logic, except that an unpaid
        /// outcome adds no order note.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> NComplete(long paymentid)
        {
            var id = 0;
            var orderIds=_orderNoteRepository.Table.Where(notes => notes.Note == $"Nexi paymentid={paymentid}").Select(notes => notes.OrderId);
            if (!orderIds.Any())
            {
                _logger.InsertLog(LogLevel.Warning, "Nexi return without orderid", "");
                return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { ErrorMsg = "No order ID" });
            }
            id = orderIds.FirstOrDefault();
            var order = await _orderService.GetOrderByIdAsync(id);
            if (order != null)
            {
                RestClient client = new RestClient(_NexiPaymentSettings.BaseURL + $"/orders/{id}");
                var request = new RestRequest(Method.GET);


                request.AddHeader("Correlation-Id", order.OrderGuid.ToString());
                request.AddHeader("X-API-KEY", _NexiPaymentSettings.ApiKey);
                IRestResponse<PaymentResult> response = client.Execute<PaymentResult>(request);
                if (response.IsSuccessful)
                {
                    var operation = response.Data.Operations.FirstOrDefault(c => c.OperationId == paymentid.ToString());
                    // Same test as in Success: only an EXECUTED operation for this payment id pays
                    // the order.
                    if (operation != null  && operation.OperationResult == "EXECUTED")
                    {
                        await Task.Run(async () =>
                        {
                            await _orderProcessingService.MarkOrderAsPaidAsync(order);
                            order.AuthorizationTransactionId = paymentid.ToString();
                            await _orderService.UpdateOrderAsync(order);
                        });
                        return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });


                    }
                    return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id, ErrorMsg = operation?.OperationResult });
                }

            }
            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id });

        }

        /// <summary>
        /// Cancellation return: the order is never marked paid, and a hidden note is added only
        /// when the gateway reports an operation for this payment id.
        /// </summary>
        public async Task<IActionResult> CancelOrder(long paymentid)
        {
            var id = 0;
            var orderIds = _orderNoteRepository.Table.Where(notes => notes.Note == $"Nexi paymentid={paymentid}").Select(notes => notes.OrderId);
            if (!orderIds.Any())
            {
                _logger.InsertLog(LogLevel.Warning, "Nexi return without orderid", "");
                return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { ErrorMsg = "No order ID" });
            }
            id = orderIds.FirstOrDefault();
            var order = await _orderService.GetOrderByIdAsync(id);
            if (order != null)
            {
                RestClient client = new RestClient(_NexiPaymentSettings.BaseURL + $"/orders/{id}");
                var request = new RestRequest(Method.GET);


                request.AddHeader("Correlation-Id", order.OrderGuid.ToString());
                request.AddHeader("X-API-KEY", _NexiPaymentSettings.ApiKey);
                IRestResponse<PaymentResult> response = client.Execute<PaymentResult>(request);
                if (response.IsSuccessful)
                {
                    var operation = response.Data.Operations.FirstOrDefault(c => c.OperationId == paymentid.ToString());
                    // The note is written whatever the operation result is, and that result is
                    // passed to the view as the message.
                    if (operation != null)
                    {
                        var orderNote = new OrderNote()
                        {
                            CreatedOnUtc = DateTime.UtcNow,
                            OrderId = order.Id,
                            DisplayToCustomer = false,
                            Note = "Customer return without pay"
                        };
                        await Task.Run(async () =>
                        {
                            await _orderService.InsertOrderNoteAsync(orderNote);
                        });

                        return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id, ErrorMsg = operation.OperationResult });
                    }
                   

                }

            }
            // A missing order, an unsuccessful call or no matching operation writes no note and
            // shows no error message.
            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = id });

        }

        /// <summary>
        /// A positive s is treated as a payment id and resolved through the gateway; otherwise the
        /// message and order id carried in the model are shown.
        /// </summary>
        public IActionResult Error(NexiModel error)
        {

            if (error.s > 0)
            {

                var paymentId = error.s;

                var orderId = 0;
                RestClient client = new RestClient(_NexiPaymentSettings.BaseURL);
                // Guid.Parse normalises the API key to the lowercase hyphenated form used as the
                // basic-auth user name, with an empty password; a key that is not a GUID throws
                // here.
                string user = Guid.Parse(_NexiPaymentSettings.ApiKey).ToString();
                string pass = "";
                client.Authenticator = new HttpBasicAuthenticator(user, pass);
                // Unlike the return endpoints, this call uses a relative "api/orders/{s}" path
                // keyed by the payment id and uses basic authentication.
                IRestRequest request = new RestRequest("api/orders/" + paymentId, Method.GET);
                IRestResponse<Dictionary<string, string>> response = client.Execute<Dictionary<string, string>>(request);
                // Any non-OK status shows the Result view with no model.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {

                    return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/Result.cshtml");
                }

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The MerchantTrns field is parsed as the store order id; a missing key or a
                    // non-numeric value throws.
                    orderId = int.Parse(response.Data["MerchantTrns"]);
                }

                return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { OrderId = orderId });

            }
            else
            {
                return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/NComplete.cshtml", new ConfirmModel() { ErrorMsg = error.message, OrderId = error.OrderId });
            }

        }

        

        /// <summary>
        /// Derives a code from text: a fixed suffix is appended, the ASCII bytes are MD5-hashed,
        /// and the first 12 hex characters are split by hyphens into the shape XXXX-XXXX-XXXX.
        /// </summary>
        private string crypto2Hash(string text2hash)
        {
            text2hash = text2hash + "card_link_module";

            byte[] hash;
            byte[] convert = System.Text.Encoding.ASCII.GetBytes(text2hash);

            hash = new MD5CryptoServiceProvider().ComputeHash(convert);

            // The 30-character hex string from a 16-byte hash always has room for these 12
            // characters.
            string aux = ByteArrayToString(hash).Substring(0, 12);

            return aux.Substring(0, 4) + "-" + aux.Substring(4, 4) + "-" + aux.Substring(8, 4);
        }

        /// <summary>
        /// True when the code equals the hash of the store location fetched with false as its
        /// argument.
        /// </summary>
        public Boolean checkISok(string code)
        {
            return crypto2Hash(_webHelper.GetStoreLocation(false)) == code;
        }

        /// <summary>
        /// Writes bytes as uppercase two-digit hex; the loop stops before the final byte, so n
        /// bytes give 2(n-1) characters, e.g. 16 give 30.
        /// </summary>
        string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < arrInput.Length - 1; i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        /// <summary>
        /// Re-evaluates the licence for the given key and stores the result in _LicenceType; it
        /// queues an admin notification for Full, Demo, Free and Error, while Trial is silent.
        /// </summary>
        private string CheckLicence(string key)
        {
            this._LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, key);
            switch (_LicenceType)
            {
                case LicType.Full:
                    {
                        this._notificationService.SuccessNotification("Ready To Go!!!! , The Module is activated");
                        return key;
                    }
                case LicType.Trial:
                    {
                        return key;
                    }
                case LicType.Demo:
                    {
                        this._notificationService.SuccessNotification("The Module is working on Demo Mode!!!! ");
                        return key;
                    }
                case LicType.Free:
                    {
                        this._notificationService.SuccessNotification("The Module is fully working for Free !!!! ");
                        return key;
                    }
                case LicType.Error:
                    {
                        this._notificationService.ErrorNotification("Sorry but we have a problem with the licence");
                        return key;
                    }
                // Any value outside the five named states returns the placeholder code instead of
                // the key, and Configure then shows that code as the activation code.
                default:
                    {
                        return "0000-0000-0000";
                    }
            }
        }

        /// <summary>
        /// Requests a licence from the remote licensing service and returns its comma-separated
        /// reply as a JSON array whose first element is treated as the activation key.
        /// </summary>
        [Area(AreaNames.ADMIN)]
        public IActionResult GetLicence()
        {
            try
            {
                char[] Splitter = { ',' };

                // The payload is the domain, SKU, version and creation date joined by commas and
                // AES-encrypted by MyCrypto; ToShortDateString follows the current culture, so the
                // date format depends on the server locale.
                string Request = MyCrypto.EncryptStringAES(MyCrypto.ExtractDomain(_webHelper.GetStoreLocation(false))
                    + "," + ModuleSku + "," + Ver + "," + ModuleCreation.ToShortDateString(), "YOUR_ENCRYPTION_KEY");

                // URL-encoding keeps the encrypted text intact as a query-string value.
                string Bahasa_kerinyi = HttpUtility.UrlEncode(Request);

                string x = "https://www.licensing.example/erpapi/GetNopLicense?module=";

                Uri Addr = new Uri(x + Bahasa_kerinyi);
                // Get returns an exception's message instead of throwing, so a network failure
                // reaches the client as that text split on commas, not through the catch below.
                var response = Get(Addr.AbsoluteUri).Split(Splitter);

                // The first reply element is checked as the key; the stored ActivationCode is not
                // changed here.
                this._LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, response[0]);

                return Json(response);
            }
            catch (Exception)
            {
                // Returned for any exception raised while building the request, such as in
                // encryption or address parsing.
                return Json(new string[] { "0000-0000-0000", "Error Getting License" });
            }
        }

        /// <summary>
        /// Synchronous GET that returns the response body as a string, with gzip and deflate bodies
        /// decompressed automatically.
        /// </summary>
        public string Get(string uri)
        {
            HttpWebRequest request;

            try
            {

                request = (HttpWebRequest)WebRequest.Create(uri);

                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

                using (var response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {

                    return reader.ReadToEnd();

                }
            }
            catch (Exception e)
            {
                // Any failure, including a non-success HTTP status that GetResponse raises as a
                // WebException, yields the exception message as if it were the body.
                return e.Message;
            }

        }
    }
}
