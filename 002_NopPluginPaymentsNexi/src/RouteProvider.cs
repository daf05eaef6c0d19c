/*
 * Registers seven fixed routes, each mapping one literal path to an action of the PaymentNexi
 * controller, so none of them takes route parameters; Priority -1 orders this provider relative to
 * others that register routes.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Plugin.Payments.Nexi
{
    /// <summary>
    /// Represents plugin route provider
    /// </summary>
    public class RouteProvider : IRouteProvider
    {
        /// <summary>
        /// Register routes
        /// </summary>
        /// <param name="endpointRouteBuilder">Route builder</param>
        public void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder)
        {
            // Each route name must be unique in the application; link generation by route name
            // uses these strings, so renaming one breaks links built from the old name.
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.PaymentInfo",  
                 "Plugins/PaymentNexi/PaymentInfo",
                 new { controller = "PaymentNexi", action = "PaymentInfo" });
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.Confirmation",
                "Plugins/PaymentNexi/Confirmation",
                new { controller = "PaymentNexi", action = "Confirmation" });
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.Error",
                "Plugins/PaymentNexi/Error",
                new { controller = "PaymentNexi", action = "Error" });            
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.Success",
                "Plugins/PaymentNexi/Success",
                new { controller = "PaymentNexi", action = "Success" });
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.NComplete",
                "Plugins/PaymentNexi/NComplete",
                new { controller = "PaymentNexi", action = "NComplete" });
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.CancelOrder",
                "Plugins/PaymentNexi/CancelOrder",
                new { controller = "PaymentNexi", action = "CancelOrder" });
            // This path carries the Admin/ prefix but, with no area given, it resolves to the same
            // PaymentNexi controller as the storefront routes above.
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.Nexi.GetLicence", "Admin/PaymentNexi/GetLicence",
                new { controller = "PaymentNexi", action = "GetLicence" });
        }

        /// <summary>
        /// Gets a priority
        /// </summary>
        public int Priority => -1;
    }
}
