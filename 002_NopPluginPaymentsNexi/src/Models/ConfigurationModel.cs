/*
 * Settings form model for the Nexi payment plugin. It holds an extra fee amount, two numeric
 * identifiers, a dropdown option list, the API key, base URL and activation code. Attributed
 * properties take their labels from localized resource keys.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.Nexi.Models;

public record ConfigurationModel : BaseNopModel
{
    [NopResourceDisplayName("Plugins.Payments.Nexi.Fields.AdditionalFee")]
    public decimal AdditionalFee { get; set; }
    /// <summary>
    /// These plain ints have no display-name attributes, so no localized label is attached to them.
    /// </summary>
    public int TransactModeId { get; set; }
    public int PaymentTypeId { get; set; }

    [NopResourceDisplayName("Plugins.Payments.Nexi.Fields.TransactMode")]
    public SelectList TransactModeValues { get; set; }

    [NopResourceDisplayName("Plugins.Payments.Nexi.Fields.ApiKey")]
    public string ApiKey { get; set; }

    [NopResourceDisplayName("Plugins.Payments.Nexi.Fields.BaseURL")]
    public string? BaseURL { get; set; }

    [NopResourceDisplayName("Plugins.Payments.Nexi.Fields.ActivationCode")]
    public string? ActivationCode { get; set; }

    /// <summary>
    /// AuthenticationOK holds the saved activation code as a nullable string, not a bool.
    /// </summary>
    public string? AuthenticationOK { get; set; }
}
