/*
 * Groups an order id with an authorization code and an error message text.
 */
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.Nexi.Models;

public record ConfirmModel : BaseNopModel
{
    public int OrderId { get; set; }
    public string AuthCode { get; set; }
    public string ErrorMsg { get; set; }
}
