/*
 * Carries the payment plugin's settings between the admin configuration view and its controller as
 * a record model. It holds the extra fee, transaction mode, merchant and shop details, bank
 * address, confirmation password, shared secret, payment type, activation code and installment
 * settings. Most properties take their form labels from locale resource keys through
 * NopResourceDisplayName.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.CardLink.Models;
/// <summary>
/// Represents plugin configuration model
/// </summary>
public record ConfigurationModel : BaseNopModel
{
    #region Properties


    #region Transaction

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.AdditionalFee")]
    public decimal AdditionalFee { get; set; }

    /// <summary>
    /// TransactModeId and PaymentTypeId hold bare integer ids with no label attribute. The option
    /// lists offered for them are kept separately in TransactModeValues and PaymentTypeValues.
    /// </summary>
    public int TransactModeId { get; set; }
    public int PaymentTypeId { get; set; }


    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.TransactMode")]
    public SelectList TransactModeValues { get; set; }

    #endregion

    #region Client Information

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.MerchantID")]
    public string MerchantID { get; set; }

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.ShopName")]
    public string ShopName { get; set; }

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.BankURL")]
    public string BankURL { get; set; }
    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.ConfirmationPwd")]
    public string ConfirmationPwd { get; set; }

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.SharedSecret")]
    public string SharedSecret { get; set; }


    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.PaymentType")]
    public SelectList PaymentTypeValues { get; set; }
    #endregion

    #region Authentication

    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.ActivationCode")]
    public string ActivationCode { get; set; }

    #endregion

    #region Installments
    [NopResourceDisplayName("Plugins.Payments.CardLink.Fields.InterestRate")]
    public decimal InterestRate { get; set; }

    /// <summary>
    /// AuthenticationOK has no display attribute, so the form gets no localized label for it,
    /// unlike its neighbours.
    /// </summary>
    public string AuthenticationOK { get; set; }
    /// <summary>
    /// Unlike the other labelled properties, this label key sits under Info rather than Fields.
    /// </summary>
    [NopResourceDisplayName("Plugins.Payments.CardLink.Info.InstallmentsSteps")]
    public string InstallmentsSteps { get; set; }
    #endregion

    #endregion
}
