/*
 * Carries each field of the bank's reply as an unparsed string, with amounts and status included.
 * The property names are spelled as the reply's form fields.
 */
namespace Nop.Plugin.Payments.CardLink
{
    /// <summary>
    /// The bank's signed reply, posted to Confirmation or NComplete.
    /// </summary>
    public class CardLinkModel
    {
        public string mid { get; set; }
        public string orderid { get; set; }
        public string status { get; set; }
        public string orderAmount { get; set; }
        public string currency { get; set; }
        public string paymentTotal { get; set; }
        public string message { get; set; }
        public string riskScore { get; set; }
        public string payMethod { get; set; }
        public string txId { get; set; }
        public string paymentRef { get; set; }
        /// <summary>
        /// A signature over the reply's other values. This class only stores it and checks nothing.
        /// </summary>
        public string digest { get; set; }
    }
}
