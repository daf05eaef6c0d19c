using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.CardLink.Models;

/// <summary>
/// Represents a payment confirmation model
/// </summary>
public record ConfirmModel : BaseNopModel
{
    /// <summary>
    /// The order being confirmed, paired with the auth code returned for it.
    /// </summary>
    public int OrderId { get; set; }

    /// <summary>
    /// Gets or sets order auth code.
    /// </summary>
    public string AuthCode { get; set; }
}
