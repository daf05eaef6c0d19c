/*
 * Connects the bank redirect payment to the host's payment and widget plugin interfaces. At
 * checkout, GetPaymentInfoAsync keeps the chosen instalment count. After the order is placed,
 * PostProcessPaymentAsync builds a PayModel, signs its fields with the shared secret and redirects
 * to the controller's Pay action. Capture, refund, void and recurring calls return errors, and the
 * method is hidden when the licence check reports Error. The widget methods place the instalment
 * widget in two product zones, and install and uninstall manage the settings and resources.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.WebUtilities;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.CardLink.Components;
using Nop.Plugin.Payments.CardLink.Controllers;
using Nop.Plugin.Payments.CardLink.Models;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Web.Framework.Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Nop.Plugin.Payments.CardLink
{
    /// <summary>
    /// CardLink payment processor
    /// </summary>
    public class CardLinkPaymentProcessor : BasePlugin, IPaymentMethod, IWidgetPlugin
    {
        #region Fields

        /// <summary>
        /// Same SKU and version as the controller. MyCrypto.Check receives them together with the
        /// store URL and the activation code.
        /// </summary>
        private readonly string ModuleSku = "NC-SW-009";
        private readonly string Ver = "4.8";
        private readonly CardLinkPaymentSettings _CardLinkPaymentSettings;
        private readonly ISettingService _settingService;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly IWebHelper _webHelper;
        private readonly IWorkContext _workContext;
        private readonly ILocalizationService _localizationService;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly IPaymentService _paymentService;
        private readonly IAddressService _addressService;
        private readonly ICountryService _countryService;

        /// <summary>
        /// Computed once in the constructor from the stored activation code and read by
        /// HidePaymentMethodAsync.
        /// </summary>
        LicType _LicenceType;

        #endregion

        #region Ctor

        public CardLinkPaymentProcessor(CardLinkPaymentSettings CardLinkPaymentSettings,
            ISettingService settingService,
            IHttpContextAccessor httpContextAccessor,
            IWebHelper webHelper,
            IWorkContext workContext,
            ILocalizationService localizationService,
            IOrderTotalCalculationService orderTotalCalculationService,
            IPaymentService paymentService,
            IAddressService addressService,
            ICountryService countryService)
        {
            this._CardLinkPaymentSettings = CardLinkPaymentSettings;
            this._settingService = settingService;
            this._httpContextAccessor = httpContextAccessor;
            this._webHelper = webHelper;
            this._workContext = workContext;
            this._localizationService = localizationService;
            this._orderTotalCalculationService = orderTotalCalculationService;
            this._paymentService = paymentService;
            this._addressService = addressService;
            this._countryService = countryService;

            _LicenceType = MyCrypto.Check(_webHelper.GetStoreLocation(), ModuleSku, Ver, _CardLinkPaymentSettings.ActivationCode);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// The fields that the bank signs, in the order of the digest.
        /// </summary>
        private static List<KeyValuePair<string, string>> SignedFields(PayModel payModel)
        {
            // The list order is the digest order. PostProcessPaymentAsync concatenates the values
            // in this order, and the same list becomes the query string, so reordering entries
            // changes the signature.
            return new List<KeyValuePair<string, string>>
            {
                new(nameof(payModel.Version), payModel.Version),
                new(nameof(payModel.Mid), payModel.Mid),
                new(nameof(payModel.Lang), payModel.Lang),
                new(nameof(payModel.Orderid), payModel.Orderid),
                new(nameof(payModel.OrderDesc), payModel.OrderDesc),
                new(nameof(payModel.OrderAmount), payModel.OrderAmount),
                new(nameof(payModel.Currency), payModel.Currency),
                new(nameof(payModel.PayerEmail), payModel.PayerEmail),
                new(nameof(payModel.trType), payModel.trType),
                new(nameof(payModel.ExtInstallmentoffset), payModel.ExtInstallmentoffset),
                new(nameof(payModel.ExtInstallmentperiod), payModel.ExtInstallmentperiod),
                new(nameof(payModel.BillCountry), payModel.BillCountry),
                new(nameof(payModel.BillZip), payModel.BillZip),
                new(nameof(payModel.BillCity), payModel.BillCity),
                new(nameof(payModel.BillAddress), payModel.BillAddress),
                new(nameof(payModel.ConfirmUrl), payModel.ConfirmUrl),
                new(nameof(payModel.CancelUrl), payModel.CancelUrl)
            };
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
            // Returns a result with no errors so the order is created. The payment itself is taken
            // on the bank's page, and the order is updated by the controller callbacks.
            return Task.FromResult(new ProcessPaymentResult());
        }

        /// <summary>
        /// Sends the customer to the Pay page, whose form posts the signed fields to the bank
        /// </summary>
        /// <param name="postProcessPaymentRequest">Payment info required for an order processing</param>
        public async Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest)
        {
            var order = postProcessPaymentRequest.Order;
            var address = await _addressService.GetAddressByIdAsync(order.BillingAddressId);
            var country = await _countryService.GetCountryByAddressAsync(address);
            var language = await _workContext.GetWorkingLanguageAsync();
            // The choice comes from the order's custom values saved by GetPaymentInfoAsync. A
            // missing or non-numeric value, such as the one-time option's text, parses to 0.
            _paymentService.DeserializeCustomValues(order).TryGetValue("Installments", out var chosen);
            int.TryParse(chosen?.ToString(), out var installments);

            var payModel = new PayModel
            {
                Version = "2",
                Mid = _CardLinkPaymentSettings.MerchantID,
                Lang = language.UniqueSeoCode,
                Orderid = order.OrderGuid.ToString().Substring(0, 3) + order.Id,
                OrderDesc = $"Order {order.Id}",
                OrderAmount = order.OrderTotal.ToString("F2", CultureInfo.InvariantCulture),
                Currency = "EUR",
                PayerEmail = address?.Email,
                trType = ((int)_CardLinkPaymentSettings.TransactMode).ToString(),
                ExtInstallmentoffset = installments >= 2 ? "0" : "",
                ExtInstallmentperiod = installments >= 2 ? installments.ToString() : "",
                BillCountry = country?.TwoLetterIsoCode,
                BillZip = address?.ZipPostalCode,
                BillCity = address?.City,
                BillAddress = address?.Address1,
                ConfirmUrl = _webHelper.GetStoreLocation() + "Plugins/PaymentCardLink/Confirmation",
                CancelUrl = _webHelper.GetStoreLocation() + "Plugins/PaymentCardLink/NComplete"
            };
            var fields = SignedFields(payModel);
            // string.Concat treats null values as empty text, so missing address parts still
            // produce a digest, and the shared secret goes last. The digest is added to the field
            // list only after hashing, so it is not part of its own input.
            payModel.Digest = PaymentCardLinkController.HashCode(string.Concat(fields.Select(f => f.Value)) + _CardLinkPaymentSettings.SharedSecret);
            fields.Add(new(nameof(payModel.Digest), payModel.Digest));

            // Redirects to the controller's Pay action with every signed field plus the digest as
            // query parameters.
            _httpContextAccessor.HttpContext.Response.Redirect(QueryHelpers.AddQueryString(_webHelper.GetStoreLocation() + "Plugins/PaymentCardLink/Pay", fields));
        }

        /// <summary>
        /// Gets a configuration page URL
        /// </summary>
        public override string GetConfigurationPageUrl()
        {
            return _webHelper.GetStoreLocation() + "Admin/PaymentCardLink/Configure";
        }

        /// <summary>
        /// Gets a payment method type
        /// </summary>
        public PaymentMethodType PaymentMethodType => PaymentMethodType.Redirection;

        /// <summary>
        /// Gets a payment method description that will be displayed on checkout pages in the public store
        /// </summary>
        public async Task<string> GetPaymentMethodDescriptionAsync()
        {
            return await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Fields.PaymentMethodDescription");
        }

        /// <summary>
        /// Gets additional handling fee
        /// </summary>
        /// <returns>Additional handling fee</returns>
        public async Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart)
        {
            // The host service applies AdditionalFee to the cart. The false argument means the fee
            // is a fixed amount, not a percentage.
            return await _orderTotalCalculationService.CalculatePaymentAdditionalFeeAsync(cart, _CardLinkPaymentSettings.AdditionalFee, false);
        }

        /// <summary>
        /// Capture, refund, void and both recurring operations are not done by this plugin, so each
        /// returns a single error message.
        /// </summary>
        public Task<CapturePaymentResult> CaptureAsync(CapturePaymentRequest capturePaymentRequest)
        {
            return Task.FromResult(new CapturePaymentResult { Errors = new[] { "Capture method not supported" } });
        }

        public Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest)
        {
            return Task.FromResult(new RefundPaymentResult { Errors = new[] { "Refund method not supported" } });
        }

        public Task<VoidPaymentResult> VoidAsync(VoidPaymentRequest voidPaymentRequest)
        {
            return Task.FromResult(new VoidPaymentResult { Errors = new[] { "Void method not supported" } });
        }

        public Task<ProcessPaymentResult> ProcessRecurringPaymentAsync(ProcessPaymentRequest processPaymentRequest)
        {
            return Task.FromResult(new ProcessPaymentResult { Errors = new[] { "Recurring payment not supported" } });
        }

        public Task<CancelRecurringPaymentResult> CancelRecurringPaymentAsync(CancelRecurringPaymentRequest cancelPaymentRequest)
        {
            return Task.FromResult(new CancelRecurringPaymentResult { Errors = new[] { "Recurring payment not supported" } });
        }

        public Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form)
        {
            // No validation happens here, so every posted form passes.
            return Task.FromResult<IList<string>>(new List<string>());
        }

        /// <summary>
        /// Keeps the chosen instalments, which the host carries onto the order
        /// </summary>
        public Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form)
        {
            var processPaymentRequest = new ProcessPaymentRequest();
            // A missing field leaves CustomValues empty, and PostProcessPaymentAsync treats that
            // as no instalments.
            if (form.TryGetValue("Installments", out var installments))
                processPaymentRequest.CustomValues["Installments"] = installments.ToString();

            return Task.FromResult(processPaymentRequest);
        }

        public Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart)
        {
            // Only an Error licence result hides the method, so Trial, Demo and Free leave it
            // visible.
            return Task.FromResult(_LicenceType == LicType.Error);
        }

        public Type GetPublicViewComponent()
        {
            return typeof(PaymentCardLinkViewComponent);
        }

        public Task<IList<string>> GetWidgetZonesAsync()
        {
            // Both zones use the same widget component, which accepts either product model type.
            return Task.FromResult<IList<string>>(new List<string> { PublicWidgetZones.ProductDetailsOverviewBottom, PublicWidgetZones.ProductBoxAddinfoMiddle });
        }

        public Type GetWidgetViewComponent(string widgetZone)
        {
            return typeof(WidgetCardlinkViewComponent);
        }

        public override async Task InstallAsync()
        {
            // The defaults are capture mode, the zero placeholder activation code and the bank's
            // test endpoint, which the configure page also falls back to.
            var settings = new CardLinkPaymentSettings
            {
                TransactMode = TransactMode.Capture,
                ActivationCode = "0000-0000-0000",
                BankURL = "https://ecommerce-test.cardlink.gr/vpos/shophandlermpi"
            };
            await _settingService.SaveSettingAsync(settings);

            await base.InstallAsync();
        }

        public override async Task UninstallAsync()
        {
            // Removes the settings and every locale resource whose name starts with the plugin
            // prefix.
            await _settingService.DeleteSettingAsync<CardLinkPaymentSettings>();
            await _localizationService.DeleteLocaleResourcesAsync("Plugins.Payments.CardLink");
            await base.UninstallAsync();
        }

        #endregion
    }
}
