using Nop.Web.Framework.Models;

namespace Nop.Plugin.Payments.CardLink.Models;

/// <summary>
/// Represents installments information model
/// </summary>
public record InstallmentModel : BaseNopModel
{
    /// <summary>
    /// The most instalments offered for the product's price.
    /// </summary>
    public int Installments { get; set; }
}
