/*
 * Holds the values for a card payment request as a record derived from BaseNopModel. It has a bank
 * URL, merchant and order identifiers, amount and currency, payer and billing details, two
 * installment fields, confirm and cancel URLs, and a digest. It has no logic of its own.
 */
using Microsoft.AspNetCore.Mvc.Rendering;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Web.Framework.Models;

namespace Nop.Plugin.Payments.CardLink.Models
{
    public partial record PayModel : BaseNopModel
    {
        #region Properties

        /// <summary>
        /// Every property is a plain string with no validation attributes, so amounts, codes and
        /// URLs must already be formatted by whatever code fills the model.
        /// </summary>
        public string BankUrl { get; set; }
        public string Version { get; set; }
        public string Mid { get; set; }
        public string Lang { get; set; }
        public string Orderid { get; set; }
        public string OrderDesc { get; set; }
        public string OrderAmount { get; set; }
        public string Currency { get; set; }
        public string PayerEmail { get; set; }
        public string trType { get; set; }
        public string ExtInstallmentoffset { get; set; }
        public string ExtInstallmentperiod { get; set; }
        public string BillCountry { get; set; }
        public string BillZip { get; set; }
        public string BillCity { get; set; }
        public string BillAddress { get; set; }
        public string ConfirmUrl { get; set; }
        public string CancelUrl { get; set; }
        public string Digest { get; set; }

        #endregion
    }
}
