using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Services.Common;
using System.Collections.Generic;

namespace Nop.Plugin.Payments.CardLink.Models
{
    public partial class ConfigurationModel
    {

        public string BankURL { get; set; }
        public string ConfirmationPwd { get; set; }

        public string MerchantID { get; set; }
        public string ShopName { get; set; }

        public string SharedSecret { get; set; }

        public string ActivationCode { get; set; }

        public int PaymentTypeId { get; set; }

        public IList<SelectListItem> PaymentTypeValues { get; set; }

        public int TransactModeId { get; set; }

        public IList<SelectListItem> TransactModeValues { get; set; }

        public decimal AdditionalFee { get; set; }

        public string AuthedicationOK { get; set; }

        public decimal InterestRate  { get; set; }

        public string InstallmentsSteps { get; set; }

    }
}
