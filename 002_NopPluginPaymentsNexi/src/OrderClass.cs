/*
 * JSON body for the hosted-payment order request. OrderClass creates its order and payment session
 * up front, so callers can set fields directly without null checks, and any member left null is
 * left out of the serialized JSON.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Nop.Plugin.Payments.Nexi
{
    public class OrderClass
    {
        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public NexiOrder order { get; set; } = new NexiOrder();
        [JsonProperty("paymentSession", NullValueHandling = NullValueHandling.Ignore)]
        public PaymentSession paymentSession { get; set; } = new PaymentSession();
    }

    public partial class NexiOrder
    {
        /// <summary>
        /// Nothing in PostProcessPaymentAsync sets items or billingAddress, so while they are null
        /// both are left out of the request body.
        /// </summary>
        [JsonProperty("items", NullValueHandling = NullValueHandling.Ignore)]
        public List<Item> items { get; set; }
        
        [JsonProperty("billingAddress", NullValueHandling = NullValueHandling.Ignore)]
        public BillingAddress billingAddress { get; set; }

    }

    /// <summary>
    /// One line of the order's items; nothing fills it yet.
    /// </summary>
    public class Item
    {
    }

    /// <summary>
    /// Each field is dropped from the JSON when null, so only the address parts that are filled in
    /// are sent.
    /// </summary>
    public class BillingAddress
    {
        [JsonProperty("name", NullValueHandling = NullValueHandling.Ignore)]
        public string name { get; set; }

        [JsonProperty("street", NullValueHandling = NullValueHandling.Ignore)]
        public string street { get; set; }

        [JsonProperty("additionalInfo", NullValueHandling = NullValueHandling.Ignore)]
        public string additionalInfo { get; set; }

        [JsonProperty("city", NullValueHandling = NullValueHandling.Ignore)]
        public string city { get; set; }

        [JsonProperty("postCode", NullValueHandling = NullValueHandling.Ignore)]
        public string postCode { get; set; }

        [JsonProperty("province", NullValueHandling = NullValueHandling.Ignore)]
        public string province { get; set; }

        [JsonProperty("country", NullValueHandling = NullValueHandling.Ignore)]
        public string country { get; set; }




    }
}
