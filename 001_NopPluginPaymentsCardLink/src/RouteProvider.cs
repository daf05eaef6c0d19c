/*
 * Registers eight fixed routes, each sending one URL to one action of the PaymentCardLink
 * controller, with route names under the Plugin.Payments.CardLink prefix. Seven URLs sit under
 * Plugins/PaymentCardLink, and GetLicence sits under Admin/PaymentCardLink. The hosting framework
 * calls RegisterRoutes while building endpoints and uses Priority to order this provider among the
 * other route providers.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Routing;
using Nop.Web.Framework.Mvc.Routing;

namespace Nop.Plugin.Payments.CardLink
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
            // No template has placeholders, so any value an action needs must come from the query
            // string or posted form, not the path.
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.PaymentInfo",
                 "Plugins/PaymentCardLink/PaymentInfo",
                 new { controller = "PaymentCardLink", action = "PaymentInfo" });

            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.Confirmation",
                 "Plugins/PaymentCardLink/Confirmation",
                 new { controller = "PaymentCardLink", action = "Confirmation" });

            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.Validation",
                 "Plugins/PaymentCardLink/Validation",
                 new { controller = "PaymentCardLink", action = "Validation" });

            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.Complete",
                 "Plugins/PaymentCardLink/Complete",
                 new { controller = "PaymentCardLink", action = "Complete" });

            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.NComplete",
                 "Plugins/PaymentCardLink/NComplete",
                 new { controller = "PaymentCardLink", action = "NComplete" });

            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.CancelOrder",
                 "Plugins/PaymentCardLink/CancelOrder",
                 new { controller = "PaymentCardLink", action = "CancelOrder" });

            // This is the only route under the Admin prefix rather than Plugins.
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.GetLicence",
                 "Admin/PaymentCardLink/GetLicence",
                 new { controller = "PaymentCardLink", action = "GetLicence" });

            // Route names must be unique across the application, so reusing any of these names in
            // another provider breaks startup.
            endpointRouteBuilder.MapControllerRoute("Plugin.Payments.CardLink.Pay",
                 "Plugins/PaymentCardLink/Pay",
                 new { controller = "PaymentCardLink", action = "Pay" });
        }
        /// <summary>
        /// Gets a priority of route provider
        /// </summary>
        public int Priority => -1;
    }
}
