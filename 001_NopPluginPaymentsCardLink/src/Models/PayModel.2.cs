using System.ComponentModel.DataAnnotations;

namespace Nop.Plugin.Payments.CardLink.Models
{
    public class PayModel
    {
        public string BankUrl { get; set; }

        public string GotoURL { get; set; }

        public string cpn { get; set; }

        public string cn { get; set; }

        public string expyear { get; set; }

        public string expmonth { get; set; }

        public string Currency { get; set; }

        public string cvv { get; set; }
    }
}
