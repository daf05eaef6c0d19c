/*
 * Holds the installment choices offered on the payment form as select items, plus a title string.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Web.Framework.Models;
using Nop.Web.Framework.Mvc.ModelBinding;

namespace Nop.Plugin.Payments.CardLink.Models;

public record PaymentInfoModel : BaseNopModel
{
    public PaymentInfoModel()
    {
        // Starting with an empty list lets callers add options or enumerate without a null check.
        Installments = new List<SelectListItem>();
    }
    [NopResourceDisplayName("Payment.Installments")]
    public IList<SelectListItem> Installments { get; set; }

    public string installmentTitle { get; set; }
}
