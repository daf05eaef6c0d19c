/*
 * Holds the plug-in's configuration: payment mode and type, extra fee, merchant identifiers and
 * secrets, bank address, activation code and instalment terms. Implementing ISettings lets the
 * host's setting service load and save it as one object.
 */
using Nop.Core.Configuration;

namespace Nop.Plugin.Payments.CardLink
{
    public class CardLinkPaymentSettings : ISettings
    {
        public TransactMode TransactMode { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal AdditionalFee { get; set; }
        public string MerchantID { get; set; }
        public string ShopName { get; set; }
        public string ConfirmationPwd { get; set; }
        public string SharedSecret { get; set; }
        public string BankURL { get; set; }
        public string ActivationCode { get; set; }
        public decimal InterestRate { get; set; }
        public string InstallmentsSteps { get; set; }
        public decimal FreeInstallmentsAfter { get; set; }
    }
}
