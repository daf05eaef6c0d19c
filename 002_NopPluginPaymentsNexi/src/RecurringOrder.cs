/*
 * Plain property bags for a recurring charge request, its outcome and an order code; none carries
 * JSON attributes, so a serializer with default naming reads and writes them under the C# property
 * names as written.
 */
using System;

namespace Nop.Plugin.Payments.Nexi
{
    public class RecurringOrder
    {
        public int Installments { get; set; }
        public decimal Amount { get; set; }
        public string MerchantTrns { get; set; }
        public string CustomerTrns { get; set; }
        public string ActionUser { get; set; }
    }
    public class RecurringOrderResult
    {
        public string TransactionId { get; set; }
        public string StatusId { get; set; }
        public int ErrorCode { get; set; }
        public string ErrorText { get; set; }
        public DateTime TimeStamp { get; set; }
    }

    public class TransactionOptions
    {
        public string ordercode { get; set; }

    }

}
