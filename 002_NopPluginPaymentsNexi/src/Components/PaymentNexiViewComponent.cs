/*
 * Renders the plugin's PaymentInfo view with a new, empty PaymentInfoModel, so the view receives
 * only default values; the constructor takes no services.
 */
using Microsoft.AspNetCore.Mvc;
using Nop.Plugin.Payments.Nexi.Models;
using Nop.Web.Framework.Components;
using System.Threading.Tasks;

namespace Nop.Plugin.Payments.Nexi.Components
{
    [ViewComponent(Name = "PaymentNexi")]
    public class PaymentNexiViewComponent : NopViewComponent
    {
        public PaymentNexiViewComponent()
        {

        }
        public async Task<IViewComponentResult> InvokeAsync()
        {
            var model = new PaymentInfoModel();
            return View("~/Plugins/Payments.Nexi/Views/PaymentNexi/PaymentInfo.cshtml", model);
        }
    }
}
