/*
 * Renders the checkout payment-info form with an instalment drop-down sized to the current cart
 * total. InvokeAsync loads the current customer's shopping cart and computes its total. It then
 * asks GetMaximumInstallments how many instalments the configured InstallmentsSteps allow for that
 * total. When the answer is positive, it adds a one-time option, one option for each count from 2
 * up to the maximum, and an interest or interest-free title. The processor reads the selection
 * back from the form field Installments.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Plugin.Payments.CardLink.Models;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Web.Framework.Components;
using Nop.Web.Models.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Nop.Plugin.Payments.CardLink.Components
{
    [ViewComponent(Name= "PaymentCardLink")]
    public class PaymentCardLinkViewComponent : NopViewComponent
    {
        private readonly CardLinkPaymentSettings _CardLinkPaymentSettings;
        private readonly IWorkContext _workContext;
        private readonly IOrderTotalCalculationService _orderTotalCalculationService;
        private readonly ILocalizationService _localizationService;
        private readonly IShoppingCartService _shoppingCartService;
        private readonly ILogger _logger;

        public PaymentCardLinkViewComponent
        (
            CardLinkPaymentSettings CardLinkPaymentSettings, 
            ILocalizationService localizationService, 
            IOrderTotalCalculationService orderTotalCalculationService, 
            IWorkContext workContext,
            IShoppingCartService shoppingCartService,
            ILogger logger
        )
        {
            _CardLinkPaymentSettings = CardLinkPaymentSettings;
            _workContext = workContext;
            _orderTotalCalculationService = orderTotalCalculationService;
            _localizationService = localizationService;
            _shoppingCartService = shoppingCartService;
            _logger = logger;
        }

        public async Task<IViewComponentResult> InvokeAsync()
        {
            var model = new PaymentInfoModel();
            var customer = await _workContext.GetCurrentCustomerAsync();
            var cart = await _shoppingCartService.GetShoppingCartAsync(customer, ShoppingCartType.ShoppingCart);
            var summary = await _orderTotalCalculationService.GetShoppingCartTotalAsync(cart);

            var orderTotal = summary.shoppingCartTotal;

            // Stays 0 when no steps are configured, so the form then shows no instalment choices
            // at all.
            int installments = 0;

            if (!string.IsNullOrWhiteSpace(_CardLinkPaymentSettings.InstallmentsSteps))
            {
                installments = GetMaximumInstallments(_CardLinkPaymentSettings.InstallmentsSteps, orderTotal);
            }

            // orderTotal has a value here, because GetMaximumInstallments returns 0 for a null
            // total, so the .Value calls below cannot fail.
            if (installments > 0) { 

                string oneTime = await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.OneTime");
                string notInstallments = await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.WithNoInstallments");
                string interest = await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.Interest");
                string interestFree = await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.InterestFree");


                // The one-time entry's value is localized text, not a number. The processor's
                // int.TryParse turns it into 0, so no instalment fields are sent to the bank.
                model.Installments.Add(new SelectListItem { Text = oneTime, Value = notInstallments });

                // Evaluates as InterestRate > 0 and (FreeInstallmentsAfter > total or
                // FreeInstallmentsAfter == 0). Example: rate 2, threshold 500 and total 300 give
                // the interest label, total 600 gives interest-free, and rate 0 always gives
                // interest-free.
                var installmentType = ((_CardLinkPaymentSettings.InterestRate > 0) && (_CardLinkPaymentSettings.FreeInstallmentsAfter > orderTotal) || (_CardLinkPaymentSettings.FreeInstallmentsAfter == 0) && (_CardLinkPaymentSettings.InterestRate > 0)) ? interest : interestFree;
      
                model.installmentTitle = string.Format(await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.InterestInfo"), installmentType);

                string installmentsTitle = await _localizationService.GetResourceAsync("Plugins.Payments.CardLink.Info.installmentsTitle");

                // Counts run from 2 to the maximum inclusive, each labelled with the total divided
                // by the count. Example: total 300 and maximum 3 add 2 at 150.00 and 3 at 100.00.
                // A maximum of 1 adds nothing beyond the one-time entry.
                for (var i = 2; i < (installments + 1); i++)
                {
                    model.Installments.Add(new SelectListItem { Text = string.Format(installmentsTitle, (orderTotal.Value/i).ToString("F2"),i.ToString()), Value = i.ToString() });
                }
            

            }

            return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/PaymentInfo.cshtml", model);
        }


        /// <summary>
        /// Splits formula on '|' into threshold-count pairs written with '-'. Returns the count of
        /// the first pair, in dictionary enumeration order, whose threshold is strictly above
        /// cartTotal. Example: "100-3|500-6|1000-12" with total 250 returns 6, while total 1200
        /// matches no pair and returns the default 0.
        /// </summary>
        private int GetMaximumInstallments(string formula, decimal? cartTotal)
        {
            if (!cartTotal.HasValue)
                return 0;
            
            var dirStep = new Dictionary<decimal,int>();
            try
            {
               string[] Steps = formula.Split('|');

                foreach (string step in Steps)
	            {
		            string[] stepPair = step.Split('-');
                    decimal cost;
                    // The TryParse results are not checked, so an unparsable threshold or count
                    // becomes 0. Parsing follows the current culture's number format.
                    decimal.TryParse(stepPair[0],out cost);

                    int dosis;
                    int.TryParse(stepPair[1], out dosis);

                    // A repeated threshold makes Add throw, and a step without '-' makes
                    // stepPair[1] throw. Both end in the catch below and return 0.
                    dirStep.Add(cost, dosis);
	            }

                return dirStep.FirstOrDefault(c => c.Key > cartTotal).Value;
                
            }
            catch(Exception ex)
            {
                _logger.InsertLogAsync(Core.Domain.Logging.LogLevel.Error, $"Could not calculate the number of installments", ex.Message);
                return 0;
            }
        }
    }
}
