/*
 * Shows a maximum instalment count on product pages and product boxes. The constructor reads
 * InstallmentsSteps from stored settings. InvokeAsync accepts either a product-details or a
 * product-overview model as additionalData. It takes the count from the product's
 * NcMaxInstallments custom property when present, and otherwise derives it from the price through
 * GetMaximumInstallments. A positive count renders the ProductInfo view, while zero, any other
 * additionalData or an exception gives empty content.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Plugin.Payments.CardLink.Models;
using Nop.Services.Configuration;
using Nop.Services.Logging;
using Nop.Web.Framework.Components;
using Nop.Web.Models.Catalog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Nop.Plugin.Payments.CardLink.Components
{
    [ViewComponent(Name = "WidgetCardlinkView")]
    public class WidgetCardlinkViewComponent : NopViewComponent
    {
        private readonly ILogger _logger;
        private readonly ISettingService _settingService;
        /// <summary>
        /// Loaded in the constructor by blocking on the settings task, so it holds the steps as
        /// they were when this component instance was created.
        /// </summary>
        private readonly string formula;
        public WidgetCardlinkViewComponent(ILogger logger, ISettingService settingService)
        {
            _logger = logger;
            _settingService = settingService;
            formula = _settingService.LoadSettingAsync<CardLinkPaymentSettings>().Result.InstallmentsSteps;
        }

        /// <summary>
        /// Uses the same threshold-count parsing as the checkout component, except that a step
        /// without '-' returns 0 for the whole formula instead of throwing. A null formula makes
        /// Split throw, and the catch turns that into 0.
        /// </summary>
        private int GetMaximumInstallments(string formula, decimal? productPrice)
        {
            if (!productPrice.HasValue)
                return 0;

            var dirStep = new Dictionary<decimal, int>();
            try
            {
                string[] Steps = formula.Split('|');
                foreach (string step in Steps)
                {
                    string[] stepPair = step.Split('-');

                    if(stepPair.Length < 2)
                        return 0;
                    
                    decimal cost;
                    decimal.TryParse(stepPair[0], out cost);

                    int dosis;
                    int.TryParse(stepPair[1], out dosis);

                    dirStep.Add(cost, dosis);
                }

                // The threshold must be strictly greater than the price. Example: "100-3|500-6"
                // gives 3 for price 80, 6 for price 100 and 0 for price 500.
                return dirStep.FirstOrDefault(c => c.Key > productPrice).Value;
            }
            catch (Exception ex)
            {
                _logger.InsertLogAsync(Core.Domain.Logging.LogLevel.Error, $"Could not calculate the number of installments", ex.Message);
                return 0;
            }
        }

        public async Task<IViewComponentResult> InvokeAsync(string widgetZone, object additionalData)
        {
            try
            {
                var pdm = additionalData as ProductDetailsModel;
                var pom = additionalData as ProductOverviewModel;

                if (pdm == null && pom == null)
                    return Content("");

                int dosis = 0;

                if (pdm != null)
                {
                    // A product-level NcMaxInstallments value overrides the price formula. A
                    // non-numeric value makes int.Parse throw, and the outer catch logs it and
                    // renders nothing.
                    pdm.CustomProperties.TryGetValue("NcMaxInstallments", out var customMaxInstallments);
                    if (customMaxInstallments == null)
                    {
                        dosis = GetMaximumInstallments(formula, pdm.ProductPrice.PriceValue);
                    }
                    else
                    {
                        dosis = int.Parse(customMaxInstallments);
                    }
                }

                if (pom != null)
                {
                    pom.CustomProperties.TryGetValue("NcMaxInstallments", out var customMaxInstallments);
                    if (customMaxInstallments == null)
                    {
                        dosis = GetMaximumInstallments(formula, pom.ProductPrice.PriceValue);
                    }
                    else
                    {
                        dosis = int.Parse(customMaxInstallments);
                    }
                }

                // Zero covers a missing price, a price at or above every threshold, and a formula
                // that failed to parse.
                if (dosis > 0)
                {
                    var model = new InstallmentModel();
                    model.Installments = dosis;

                    return View("~/Plugins/Payments.CardLink/Views/PaymentCardLink/ProductInfo.cshtml", model);
                }
            }
            catch (Exception ex)
            {
                await _logger.InsertLogAsync(Core.Domain.Logging.LogLevel.Error, $"Could not show the number of installments", ex.Message);
            }
            return Content("");

        }
    }
}
