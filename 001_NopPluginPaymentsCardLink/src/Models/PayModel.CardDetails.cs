/*
 * Adds six plain string properties to the partial PayModel record: GotoURL and the card fields
 * cpn, cn, expyear, expmonth and cvv, none with validation attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace Nop.Plugin.Payments.CardLink.Models
{
    public partial record PayModel
    {
        public string GotoURL { get; set; }

        public string cpn { get; set; }

        public string cn { get; set; }

        public string expyear { get; set; }

        public string expmonth { get; set; }

        public string cvv { get; set; }
    }
}
