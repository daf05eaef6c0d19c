/*
 * Holds two flags, one for installments and one for recurring payments.
 */
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Payments.Nexi.Models;

public record PaymentInfoModel : BaseNopModel
{
    public bool Installments { get; set; }
    public bool Recurrings { get; set; }

}
