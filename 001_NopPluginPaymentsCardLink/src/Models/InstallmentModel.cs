using Nop.Web.Framework.Models;

namespace Nop.Plugin.Payments.CardLink.Models;

/// <summary>
/// Represents Installmnts Information model
/// </summary>
public record InstallmentModel : BaseNopModel
{
    /// <summary>
    /// The number of instalments the customer chose.
    /// </summary>
    public int Installments { get; set; }
}
