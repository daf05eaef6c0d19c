/*
 * Handles the admin settings page, the page that forwards a payment to the bank, the bank's
 * success and cancel replies, and licence checks. The processor's PostProcessPaymentAsync
 * redirects to Pay with signed fields in the query string, and Pay adds the bank URL before
 * rendering. The bank posts back to Confirmation or NComplete. Each rebuilds a digest from the
 * reply plus the confirmation password, and the order changes only if that digest matches. The
 * licence type is computed in the constructor and recomputed by CheckLicence and GetLicence.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.CardLink.Models;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Web.Framework;
using Nop.Web.Framework.Controllers;
using Nop.Web.Framework.Mvc.Filters;
using Nop.Core.Domain.Payments;
using Nop.Services.Messages;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Extensions;
using System.Net;
using System.IO;

namespace Nop.Plugin.Payments.CardLink.Controllers
{
    public class PaymentCardLinkController : BasePaymentController
    {
        #region Fields

        private readonly ISettingService _settingService;
        private readonly IPaymentService _paymentService;
        private readonly ILocalizationService _localizationService;
        private readonly CardLinkPaymentSettings _CardLinkPaymentSettings;
        private readonly IOrderService _orderService;
        private readonly IOrderProcessingService _orderProcessingService;
        private readonly IWebHelper _webHelper;
        private readonly PaymentSettings _paymentSettings;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly IWorkContext _workContext;
        private readonly INotificationService _notificationService;
        /// <summary>
        /// Copied from settings when the controller is constructed. Both callbacks append it as the
        /// last part of the digest text.
        /// </summary>
        private string confirmationPwd;
        /// <summary>
        /// Holds the result of MyCrypto.Check. Set in the constructor and overwritten by
        /// CheckLicence and GetLicence.
        /// </summary>
        private LicType _LicenceType;

        /// <summary>
        /// The payment processor passes its own copies of the SKU and version to MyCrypto.Check, so
        /// keep both classes' values equal so they check the same licence.
        /// </summary>
        private readonly string ModuleSku = "NC-SW-009";
        private readonly string Ver = "4.8";
        private readonly DateTime ModuleCreation = new DateTime(2025, 1, 1);
        #endregion

        #region Ctor

        public PaymentCardLinkController(ISettingService settingService,
            IPaymentService paymentService,
            ILocalizationService localizationService,
            CardLinkPaymentSettings CardLinkPaymentSettings,
            IOrderService orderService,
            IOrderTotalCalculationService orderTotalCalculationService,
            IOrderProcessingService orderProcessingService,
            IWorkContext workContext,
            IWebHelper webHelper,
            PaymentSettings paymentSettings,
            INotificationService notificationService)
        {
            this._settingService = settingService;
            this._paymentService = paymentService;
            this._localizationService = localizationService;
            this._CardLinkPaymentSettings = CardLinkPaymentSettings;
            this._orderService = orderService;
            this._orderProcessingService = orderProcessingService;
            this._webHelper = webHelper;
            this._workContext = workContext;
            this._paymentSettings = paymentSettings;
            this._orderTotalCalculationService = orderTotalCalculationService;
            confirmationPwd = _CardLinkPaymentSettings.ConfirmationPwd;
            _LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, this._CardLinkPaymentSettings.ActivationCode);
            _notificationService = notificationService;
        }

        #endregion

        #region Methods

        [AuthorizeAdmin]
        [Area(AreaNames.ADMIN)]
        public async Task<IActionResult> Configure()
        {
            // AuthenticationOK and ActivationCode both start from the stored code. ActivationCode
            // is then replaced by the result of CheckLicence below.
            var model = new ConfigurationModel
            {
                TransactModeId = Convert.ToInt32(_CardLinkPaymentSettings.TransactMode),
                PaymentTypeId =  Convert.ToInt32(_CardLinkPaymentSettings.PaymentType),
                AdditionalFee = _CardLinkPaymentSettings.AdditionalFee,
                ShopName = _CardLinkPaymentSettings.ShopName,
                MerchantID = _CardLinkPaymentSettings.MerchantID,
                ConfirmationPwd = _CardLinkPaymentSettings.ConfirmationPwd,
                TransactModeValues = await _CardLinkPaymentSettings.TransactMode.ToSelectListAsync(),
                PaymentTypeValues = await _CardLinkPaymentSettings.PaymentType.ToSelectListAsync(),
                AuthenticationOK = _CardLinkPaymentSettings.ActivationCode,
                ActivationCode = _CardLinkPaymentSettings.ActivationCode,
                SharedSecret = _CardLinkPaymentSettings.SharedSecret,
                InterestRate = _CardLinkPaymentSettings.InterestRate,
                InstallmentsSteps = _CardLinkPaymentSettings.InstallmentsSteps
            };

            // An empty stored URL is shown as the bank's test endpoint, the same default that
            // InstallAsync stores.
            if (!string.IsNullOrEmpty(_CardLinkPaymentSettings.BankURL))
            {
                model.BankURL = _CardLinkPaymentSettings.BankURL;

            }
            else
            {
                model.BankURL = "https://ecommerce-test.cardlink.gr/vpos/shophandlermpi";
            }

            // Besides returning the code, this call raises a notification for the licence state
            // and updates _LicenceType.
            model.ActivationCode = CheckLicence(_CardLinkPaymentSettings.ActivationCode);


            return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/Configure.cshtml", model);
        }

        [HttpPost]
        [AuthorizeAdmin]
        [Area(AreaNames.ADMIN)]
        public async Task<IActionResult> Configure(ConfigurationModel model)
        {
            // An invalid post re-renders from the stored settings, so the posted values are not
            // shown back to the admin.
            if (!ModelState.IsValid)
                return await Configure();

            //save settings
            _CardLinkPaymentSettings.TransactMode = (TransactMode)model.TransactModeId;
            _CardLinkPaymentSettings.PaymentType = (PaymentType)model.PaymentTypeId;
            _CardLinkPaymentSettings.AdditionalFee = model.AdditionalFee;
            _CardLinkPaymentSettings.MerchantID = model.MerchantID;
            _CardLinkPaymentSettings.ShopName = model.ShopName;
            _CardLinkPaymentSettings.ConfirmationPwd = model.ConfirmationPwd;
            _CardLinkPaymentSettings.BankURL = model.BankURL;
            _CardLinkPaymentSettings.SharedSecret = model.SharedSecret;
            _CardLinkPaymentSettings.ActivationCode = model.ActivationCode;
            _CardLinkPaymentSettings.InterestRate = model.InterestRate;
            _CardLinkPaymentSettings.InstallmentsSteps = model.InstallmentsSteps;

            await _settingService.SaveSettingAsync(_CardLinkPaymentSettings);

            // Select lists are not posted back with the form, so they are rebuilt before the view
            // is rendered again.
            model.TransactModeValues = await _CardLinkPaymentSettings.TransactMode.ToSelectListAsync();
            model.PaymentTypeValues = await _CardLinkPaymentSettings.PaymentType.ToSelectListAsync();

            //validate
            var lic = CheckLicence(_CardLinkPaymentSettings.ActivationCode);

            return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/Configure.cshtml", model);
        }



        /// <summary>
        /// Receives the fields that PostProcessPaymentAsync put in the query string, including the
        /// digest. It adds the bank URL from settings and renders the Pay view with them.
        /// </summary>
        public IActionResult Pay(PayModel payModel)
        {
            payModel.BankUrl = _CardLinkPaymentSettings.BankURL;
            return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/Pay.cshtml", payModel);
        }

        [HttpPost]
        public async Task<IActionResult> NComplete(CardLinkModel reply)
        {
            // The digest text is "2", then the reply fields in this fixed order, then the
            // confirmation password. Any change to the order or to a field makes every bank digest
            // fail to match.
            String digestText = "2" + reply.mid + reply.orderid + reply.status + reply.orderAmount +
                                reply.currency + reply.paymentTotal + reply.message + reply.riskScore +
                                reply.payMethod + reply.txId + reply.paymentRef + confirmationPwd;

            string expectedDigest = HashCode(digestText);

            // Orderid was built as three GUID characters followed by the order id, so removing the
            // first three characters leaves the id. Example: "3f257" becomes 57. A shorter or
            // non-numeric value makes this line throw.
            var order = await _orderService.GetOrderByIdAsync(Int32.Parse(reply.orderid.Remove(0, 3)));
            // The non-empty test matters because HashCode returns an empty string on failure. The
            // posted digest is trimmed before the comparison.
            if (order != null && !string.IsNullOrEmpty(expectedDigest) && reply.digest != null && expectedDigest == reply.digest.Trim())
            {
                // A verified cancel reply voids the payment status and adds a customer-visible
                // note carrying the bank's message.
                order.PaymentStatus = PaymentStatus.Voided;

                OrderNote orderNote = new OrderNote();
                StringBuilder txt = new StringBuilder();
                txt.Append("Η τράπεζα δεν μπόρεσε να ολοκλήρωσει την συναλλαγή.Παρακαλώ προσπαθήστε ξανά!");
                txt.AppendFormat(",Bank Message : {0}", reply.message);

                orderNote.DisplayToCustomer = true;
                orderNote.CreatedOnUtc = DateTime.UtcNow;
                orderNote.Note = txt.ToString();
                orderNote.OrderId = order.Id;
                await _orderService.InsertOrderNoteAsync(orderNote);


                await _orderService.UpdateOrderAsync(order);

                ConfirmModel model = new ConfirmModel();
                model.OrderId = order.Id;
                await _orderService.UpdateOrderAsync(order);

                return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/NComplete.cshtml", model);
            }
            // An unknown order or a digest mismatch leaves everything unchanged and sends the
            // customer home.
            return RedirectToAction("Index", "Home", new { area = "" });
        }



        [HttpPost]
        public async Task<IActionResult> Confirmation(CardLinkModel reply)
        {
            
            // Built exactly like the digest text in NComplete, so success and cancel replies are
            // verified the same way.
            String digestText = "2" + reply.mid + reply.orderid + reply.status + reply.orderAmount +
                                reply.currency + reply.paymentTotal + reply.message + reply.riskScore +
                                reply.payMethod + reply.txId + reply.paymentRef + confirmationPwd;

            string expectedDigest = HashCode(digestText);

            var order = await _orderService.GetOrderByIdAsync(Int32.Parse(reply.orderid.Remove(0, 3)));
            // A missing posted digest becomes null through ?. and never equals the computed
            // string, so it fails this test.
            if (order != null && expectedDigest == reply.digest?.Trim())
            {
                // Marks the order paid through the order-processing service. It then records the
                // payment reference in a customer-visible note and the raw bank digest in a hidden
                // note.
                await _orderProcessingService.MarkOrderAsPaidAsync(order);

                OrderNote orderNote = new OrderNote();
                StringBuilder txt = new StringBuilder();
                txt.Append("Η τράπεζα ολοκλήρωσε την συναλλαγή με paymentRef " + reply.paymentRef);

                orderNote.DisplayToCustomer = true;
                orderNote.CreatedOnUtc = DateTime.UtcNow;
                orderNote.Note = txt.ToString();
                orderNote.OrderId = order.Id;
                await _orderService.InsertOrderNoteAsync(orderNote);




                OrderNote digestNote = new OrderNote();

                digestNote.DisplayToCustomer = false;
                digestNote.CreatedOnUtc = DateTime.UtcNow;
                digestNote.Note = digestNote.Note + "Bank Digest:" + reply.digest;
                digestNote.OrderId = order.Id;
                await _orderService.InsertOrderNoteAsync(digestNote);
                await _orderService.UpdateOrderAsync(order);

                // Sends the customer to the host's checkout-completed page for this order.
                return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
            }
            else
            {
                // Reached only when the order is missing or the digest failed above, so this test
                // sends those replies home.
                if (order == null || expectedDigest != reply.digest?.Trim())
                    return RedirectToAction("Index", "Home", new { area = "" });

                order.PaymentStatus = PaymentStatus.Voided;
                OrderNote orderNote = new OrderNote();
                StringBuilder txt = new StringBuilder();
                txt.Append("Η τράπεζα δεν ολοκλήρωσε την συναλλαγή με TransactID :");
                txt.Append(reply.paymentRef);
                txt.AppendFormat(",Bank Message : {0}", reply.message);

                orderNote.DisplayToCustomer = true;
                orderNote.CreatedOnUtc = DateTime.UtcNow;
                orderNote.Note = txt.ToString();
                orderNote.Note = orderNote.Note + "Digest: " + reply.digest;
                orderNote.OrderId = order.Id;
                await _orderService.InsertOrderNoteAsync(orderNote);
                await _orderService.UpdateOrderAsync(order);

                ConfirmModel model = new ConfirmModel();
                model.OrderId = order.Id;
                await _orderService.UpdateOrderAsync(order);
                return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/NComplete.cshtml", model);
            }
        }

        /// <summary>
        /// Derives a licence-style key. It appends a fixed salt, MD5-hashes the ASCII bytes, keeps
        /// the first 12 hex characters and groups them as XXXX-XXXX-XXXX.
        /// </summary>
        private string crypto2Hash(string text2hash)
        {
            text2hash = text2hash + "<LICENCE_SALT>";
            byte[] arrayData;
            byte[] hashBytes;
            arrayData = System.Text.Encoding.ASCII.GetBytes(text2hash);
            hashBytes = new MD5CryptoServiceProvider().ComputeHash(arrayData);

            string sha2Hash = ByteArrayToString(hashBytes).Substring(0, 12);

            string key = sha2Hash.Substring(0, 4) + "-" + sha2Hash.Substring(4, 4) + "-" + sha2Hash.Substring(8, 4);
            return key;
        }
        /// <summary>
        /// True only when code equals the key that crypto2Hash derives from the store location
        /// returned for the argument false.
        /// </summary>
        public bool checkISok(string code)
        {
            if (crypto2Hash(_webHelper.GetStoreLocation(false)) == code)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        private string ByteArrayToString(byte[] arrInput)
        {
            int i;
            StringBuilder sOutput = new StringBuilder(arrInput.Length);
            for (i = 0; i < (arrInput.Length - 1); i++)
            {
                sOutput.Append(arrInput[i].ToString("X2"));
            }
            return sOutput.ToString();
        }

        /// <summary>
        /// Ignores the posted form and sends the customer to the home page.
        /// </summary>
        public IActionResult CancelOrder(IFormCollection form)
        {

            return RedirectToAction("Index", "Home", new { area = "" });
        }

        /// <summary>
        /// Returns the Base64 form of the SHA-256 hash of the string's UTF-8 bytes. The processor
        /// uses it for outgoing digests and the callbacks use it for incoming ones, so both sides
        /// share one algorithm. Any exception yields an empty string.
        /// </summary>
        public static string HashCode(string str)
        {
            string strReturn = "";

            try
            {
                SHA256 sha256 = SHA256.Create();
                var encoding = new System.Text.UTF8Encoding();

                byte[] message = encoding.GetBytes(str);

                strReturn = Convert.ToBase64String(sha256.ComputeHash(message));
            }
            catch (Exception)
            {
            }
            return strReturn;

        }

        /// <summary>
        /// Recomputes the licence type for key and raises a notification for each named type except
        /// Trial. It returns key unchanged, and only a value outside the named LicType members
        /// returns the zero placeholder.
        /// </summary>
        private string CheckLicence(string key)
        {
            _LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, key);
            switch (_LicenceType)
            {

                case LicType.Full:
                    {
                        _notificationService.SuccessNotification("Ready To Go!!!! , The Module is activated");

                        return key;
                    }
                case LicType.Trial:
                    {
                        return key;
                    }
                case LicType.Demo:
                    {
                        _notificationService.SuccessNotification("The Module is working on Demo Mode!!!! ");

                        return key;
                    }
                case LicType.Free:
                    {
                        _notificationService.SuccessNotification("The Module is fully working for Free !!!! ");

                        return key;
                    }
                case LicType.Error:
                    {
                        _notificationService.ErrorNotification("Sorry but we have a problem with the licence");

                        return key;
                    }
                default:
                    {
                        return "0000-0000-0000";
                    }

            }
        }

        /// <summary>
        /// Requests a key from the remote licence service. The domain, SKU, version and creation
        /// date are joined with commas, AES-encrypted with a fixed passphrase and URL-encoded into
        /// the query. The comma-separated reply is returned as a JSON array, and its first element
        /// is checked as a key. Any exception returns the placeholder key with an error text.
        /// </summary>
        [Area(AreaNames.ADMIN)]
        public IActionResult GetLicence()
        {
            try
            {
                char sep = ',';
                string portalData = MyCrypto.EncryptStringAES(MyCrypto.ExtractDomain(_webHelper.GetStoreLocation()) + "," + ModuleSku + "," + Ver + "," + ModuleCreation.ToShortDateString(), "<LICENCE_PASSPHRASE>");
                string datastr = System.Web.HttpUtility.UrlEncode(portalData);
                var url = new Uri("https://www.teldelor.gr/erpapi/GetNopLicense?module=" + datastr);
                // Get returns an exception's message instead of throwing, so on failure that text
                // becomes ret[0] and is checked as a key.
                String[] ret = Get(url.AbsoluteUri).Split(sep);
                _LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, ret[0]);

                return Json(ret);
            }
            catch (Exception ex)
            {
                return Json(new string[] { "0000-0000-0000", "Error Getting License" });
            }
        }

        /// <summary>
        /// Performs a blocking GET with gzip and deflate decompression. It returns the response
        /// body, or the exception message if the request fails.
        /// </summary>
        public String Get(string uri)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)System.Net.WebRequest.Create(uri);
                request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        #endregion
    }
}
