// Stands in for the host's web libraries (Nop.Web.Framework, Nop.Web.Models): only the types and
// members that the plug-ins use.
using System.ComponentModel;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Routing;

namespace Nop.Web.Framework
{
    public static class AreaNames
    {
        public const string ADMIN = "Admin";
    }

    public static class EnumExtensions
    {
        /// <summary>
        /// The enum's values as a select list, the current one selected.
        /// </summary>
        public static Task<SelectList> ToSelectListAsync<TEnum>(this TEnum enumObj) where TEnum : struct, Enum =>
            Task.FromResult(new SelectList(Enum.GetValues<TEnum>().Select(e => new { Id = Convert.ToInt32(e), Name = e.ToString() }),
                "Id", "Name", Convert.ToInt32(enumObj)));
    }
}

namespace Nop.Web.Framework.Controllers
{
    public abstract class BasePaymentController : Controller
    {
    }
}

namespace Nop.Web.Framework.Mvc.Filters
{
    /// <summary>
    /// Marks an admin action; the stand-in shop has no sign-in, so it lets every request through.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method)]
    public class AuthorizeAdminAttribute : Attribute
    {
    }
}

namespace Nop.Web.Framework.Components
{
    public abstract class NopViewComponent : ViewComponent
    {
    }
}

namespace Nop.Web.Framework.Models
{
    public partial record BaseNopModel
    {
        public Dictionary<string, string> CustomProperties { get; set; } = new();
    }
}

namespace Nop.Web.Framework.Mvc.ModelBinding
{
    /// <summary>
    /// Names a model property by its locale resource key.
    /// </summary>
    public class NopResourceDisplayNameAttribute(string resourceKey) : DisplayNameAttribute(resourceKey)
    {
    }
}

namespace Nop.Web.Framework.Mvc.Routing
{
    public interface IRouteProvider
    {
        void RegisterRoutes(IEndpointRouteBuilder endpointRouteBuilder);
        int Priority { get; }
    }
}

namespace Nop.Web.Framework.Infrastructure
{
    public static class PublicWidgetZones
    {
        public const string ProductDetailsOverviewBottom = "productdetails_overview_bottom";
        public const string ProductBoxAddinfoMiddle = "productbox_addinfo_middle";
    }
}

namespace Nop.Web.Models.Catalog
{
    public record ProductPriceModel
    {
        public decimal? PriceValue { get; set; }
    }

    public record ProductDetailsModel : Nop.Web.Framework.Models.BaseNopModel
    {
        public ProductPriceModel ProductPrice { get; set; } = new();
    }

    public record ProductOverviewModel : Nop.Web.Framework.Models.BaseNopModel
    {
        public ProductPriceModel ProductPrice { get; set; } = new();
    }
}
