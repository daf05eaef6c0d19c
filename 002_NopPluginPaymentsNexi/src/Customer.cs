/*
 * Declares the JSON shapes exchanged with the payment gateway through Newtonsoft.Json, with no
 * logic and no shared state. Outgoing data nests from NexiOrder into CustomerInfo, which holds the
 * addresses, CardHolderAcctInfo and MerchantRiskIndicator with its GiftCardAmount; PaymentSession,
 * Recurrence and Refund stand beside it. Incoming data runs from PaymentResult into its Operation
 * list, each with AdditionalData and PCustomerInfo, and into OrderStatus and POrder, which reuses
 * CustomerInfo; OrderResult holds the hosted-page reply. Each JsonProperty here drops a member
 * only when it is null, which only reference types can be, so every int, long and DateTime is
 * written even when unset.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Nop.Core.Domain.Customers;
namespace Nop.Plugin.Payments.Nexi
{
    /// <summary>
    /// Card holder account history, sent inside CustomerInfo.cardHolderAcctInfo. Nine of its
    /// members are int or DateTime, so an instance with only the indicator strings filled still
    /// writes every date as 0001-01-01T00:00:00 and every counter as 0.
    /// </summary>
    public class CardHolderAcctInfo
    {
        [JsonProperty("chAccDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime chAccDate { get; set; }
        [JsonProperty("chAccAgeIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string chAccAgeIndicator { get; set; }
        [JsonProperty("chAccChangeDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime chAccChangeDate { get; set; }
        [JsonProperty("chAccChangeIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string chAccChangeIndicator { get; set; }
        [JsonProperty("chAccPwChangeDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime chAccPwChangeDate { get; set; }
        [JsonProperty("chAccPwChangeIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string chAccPwChangeIndicator { get; set; }
        /// <summary>
        /// An unset count writes 0, which the receiver cannot tell from a real zero;
        /// txnActivityDay, txnActivityYear and provisionAttemptsDay behave the same way.
        /// </summary>
        [JsonProperty("nbPurchaseAccount", NullValueHandling = NullValueHandling.Ignore)]
        public int nbPurchaseAccount { get; set; }
        [JsonProperty("destinationAddressUsageDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime destinationAddressUsageDate { get; set; }
        [JsonProperty("destinationAddressUsageIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string destinationAddressUsageIndicator { get; set; }
        [JsonProperty("destinationNameIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string destinationNameIndicator { get; set; }
        [JsonProperty("txnActivityDay", NullValueHandling = NullValueHandling.Ignore)]
        public int txnActivityDay { get; set; }
        [JsonProperty("txnActivityYear", NullValueHandling = NullValueHandling.Ignore)]
        public int txnActivityYear { get; set; }
        [JsonProperty("provisionAttemptsDay", NullValueHandling = NullValueHandling.Ignore)]
        public int provisionAttemptsDay { get; set; }
        [JsonProperty("suspiciousAccActivity", NullValueHandling = NullValueHandling.Ignore)]
        public string suspiciousAccActivity { get; set; }
        [JsonProperty("paymentAccAgeDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime paymentAccAgeDate { get; set; }
        [JsonProperty("paymentAccIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string paymentAccIndicator { get; set; }
    }

    /// <summary>
    /// Card holder name, contact, address and risk data. It is used both by the outgoing
    /// NexiOrder.customerInfo and by the incoming POrder.CustomerInfo, so renaming a JSON key or
    /// changing a property type here changes request output and response parsing together.
    /// </summary>
    public class CustomerInfo
    {
        [JsonProperty("cardHolderName", NullValueHandling = NullValueHandling.Ignore)]
        public string cardHolderName { get; set; }
        [JsonProperty("cardHolderEmail", NullValueHandling = NullValueHandling.Ignore)]
        public string cardHolderEmail { get; set; }
        [JsonProperty("billingAddress", NullValueHandling = NullValueHandling.Ignore)]
        public BillingAddress billingAddress { get; set; }
        /// <summary>
        /// Either address is left out when null; a ShippingAddress whose fields are all null
        /// serializes as {}.
        /// </summary>
        [JsonProperty("shippingAddress", NullValueHandling = NullValueHandling.Ignore)]
        public ShippingAddress shippingAddress { get; set; }                                                               
        [JsonProperty("mobilePhoneCountryCode", NullValueHandling = NullValueHandling.Ignore)]
        public string mobilePhoneCountryCode { get; set; }
        [JsonProperty("mobilePhone", NullValueHandling = NullValueHandling.Ignore)]
        public string mobilePhone { get; set; }
        /// <summary>
        /// Held as a long, unlike the string mobilePhone, so only digits survive: a leading 0 or a
        /// + sign cannot be kept, and an unset value writes 0 instead of being omitted. workPhone
        /// below follows the same rules.
        /// </summary>
        [JsonProperty("homePhone", NullValueHandling = NullValueHandling.Ignore)]
        public long homePhone { get; set; }
        [JsonProperty("workPhone", NullValueHandling = NullValueHandling.Ignore)]
        public long workPhone { get; set; }
        [JsonProperty("cardHolderAcctInfo", NullValueHandling = NullValueHandling.Ignore)]
        public CardHolderAcctInfo cardHolderAcctInfo { get; set; }
        [JsonProperty("merchantRiskIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public MerchantRiskIndicator merchantRiskIndicator { get; set; }

    }

    /// <summary>
    /// Gift card total inside MerchantRiskIndicator; value is an int, so it serializes as a JSON
    /// number and as 0 when unset, while the other amounts in this file are strings.
    /// </summary>
    public class GiftCardAmount
    {
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public int value { get; set; }
        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }
    }

    /// <summary>
    /// One entry of NexiOrder.installments; date is always written, and amount, being a string, is
    /// passed through exactly as given with no formatting here.
    /// </summary>
    public class Installment
    {
        [JsonProperty("date", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime date { get; set; }
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public string amount { get; set; }
    }

    /// <summary>
    /// Merchant-side risk data nested in CustomerInfo. giftCardCount and preOrderDate are value
    /// types and so always appear in the output, while giftCardAmount is dropped when null.
    /// </summary>
    public class MerchantRiskIndicator
    {
        [JsonProperty("deliveryEmail", NullValueHandling = NullValueHandling.Ignore)]
        public string deliveryEmail { get; set; }
        [JsonProperty("deliveryTimeframe", NullValueHandling = NullValueHandling.Ignore)]
        public string deliveryTimeframe { get; set; }
        [JsonProperty("giftCardAmount", NullValueHandling = NullValueHandling.Ignore)]
        public GiftCardAmount giftCardAmount { get; set; }
        [JsonProperty("giftCardCount", NullValueHandling = NullValueHandling.Ignore)]
        public int giftCardCount { get; set; }
        [JsonProperty("preOrderDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime preOrderDate { get; set; }
        [JsonProperty("preOrderPurchaseIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string preOrderPurchaseIndicator { get; set; }
        [JsonProperty("reorderItemsIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string reorderItemsIndicator { get; set; }
        [JsonProperty("shipIndicator", NullValueHandling = NullValueHandling.Ignore)]
        public string shipIndicator { get; set; }
    }

    public partial class NexiOrder
    {
        /// <summary>
        /// Outgoing order body. Its scalar members are all strings, so any left null is absent from
        /// the JSON, and values such as amount are written verbatim with no numeric conversion.
        /// </summary>
        [JsonProperty("orderId", NullValueHandling = NullValueHandling.Ignore)]
        public string orderId { get; set; }
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public string amount { get; set; }
        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }
        [JsonProperty("customerId", NullValueHandling = NullValueHandling.Ignore)]
        public string customerId { get; set; }
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string description { get; set; }        
        [JsonProperty("customField", NullValueHandling = NullValueHandling.Ignore)]
        public string customField { get; set; }
        [JsonProperty("customerInfo", NullValueHandling = NullValueHandling.Ignore)]
        public CustomerInfo customerInfo { get; set; }
        /// <summary>
        /// A null list is omitted, but an assigned empty list is written as [].
        /// </summary>
        [JsonProperty("installments", NullValueHandling = NullValueHandling.Ignore)]
        public List<Installment> installments { get; set; }
        [JsonProperty("termsAndConditionsIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<string> termsAndConditionsIds { get; set; }
        /// <summary>
        /// Starts as an empty list, so it is written as [] even when nothing is added and entries
        /// can be appended without creating the list first; only assigning null removes the key.
        /// </summary>
        [JsonProperty("transactionSummary", NullValueHandling = NullValueHandling.Ignore)]
        public List<TransactionSummary> transactionSummary { get; set; } = new List<TransactionSummary>();
    }

    /// <summary>
    /// Payment session settings; every member is a string or the Recurrence object, so whatever is
    /// left null drops out, and a session with only actionType and amount set serializes to just
    /// those two keys.
    /// </summary>
    public class PaymentSession
    {
        [JsonProperty("actionType", NullValueHandling = NullValueHandling.Ignore)]
        public string actionType { get; set; }
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public string amount { get; set; }
        [JsonProperty("recurrence", NullValueHandling = NullValueHandling.Ignore)]
        public Recurrence recurrence { get; set; }
        [JsonProperty("captureType", NullValueHandling = NullValueHandling.Ignore)]
        public string captureType { get; set; }
        [JsonProperty("exemptions", NullValueHandling = NullValueHandling.Ignore)]
        public string exemptions { get; set; }
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string language { get; set; }
        [JsonProperty("resultUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string resultUrl { get; set; }
        [JsonProperty("cancelUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string cancelUrl { get; set; }
        [JsonProperty("notificationUrl", NullValueHandling = NullValueHandling.Ignore)]
        public string notificationUrl { get; set; }
    }

    /// <summary>
    /// Recurring contract details carried by PaymentSession.recurrence. contractExpiryDate is a
    /// DateTime, so whenever a Recurrence is present the expiry appears too, as 0001-01-01T00:00:00
    /// if never set.
    /// </summary>
    public class Recurrence
    {
        [JsonProperty("action", NullValueHandling = NullValueHandling.Ignore)]
        public string action { get; set; }
        [JsonProperty("contractId", NullValueHandling = NullValueHandling.Ignore)]
        public string contractId { get; set; }
        [JsonProperty("contractType", NullValueHandling = NullValueHandling.Ignore)]
        public string contractType { get; set; }
        [JsonProperty("contractExpiryDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTime contractExpiryDate { get; set; }
        [JsonProperty("contractFrequency", NullValueHandling = NullValueHandling.Ignore)]
        public string contractFrequency { get; set; }
    }

    public class ShippingAddress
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

    public class SummaryList
    {
        [JsonProperty("label", NullValueHandling = NullValueHandling.Ignore)]
        public string label { get; set; }
        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string value { get; set; }
    }

    /// <summary>
    /// Per-language summary for NexiOrder.transactionSummary. Replies are read into
    /// PTransactionSummary instead, which has only a language, so summaryList entries in a reply
    /// are skipped under Newtonsoft's default of ignoring unmatched keys.
    /// </summary>
    public class TransactionSummary
    {
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string language { get; set; }
        [JsonProperty("summaryList", NullValueHandling = NullValueHandling.Ignore)]
        public List<SummaryList> summaryList { get; set; }
    }

    /// <summary>
    /// Refund request body; all three members are strings and each is omitted when null.
    /// </summary>
    public class Refund
    {
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public string amount { get; set; }
        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string currency { get; set; }
        [JsonProperty("description", NullValueHandling = NullValueHandling.Ignore)]
        public string description { get; set; }
    }

    /// <summary>
    /// Reply to order creation. Without JsonProperty attributes, Newtonsoft matches incoming keys
    /// such as hostedPage to these properties by name, ignoring case; if this class is serialized,
    /// null members are written as null rather than dropped.
    /// </summary>
    public class OrderResult
    {
        public string hostedPage { get; set; }
        public string securityToken { get; set; }
        /// <summary>
        /// Typed as object, so each element keeps whatever shape the JSON gave it, with JSON
        /// objects becoming JObject instances.
        /// </summary>
        public List<object> warnings { get; set; }
    }
    /// <summary>
    /// Card and authorization details of one Operation. The C# names are PascalCase while the
    /// attributes fix the camelCase JSON keys, so properties can be renamed freely, but the
    /// attribute strings must match the reply.
    /// </summary>
    public class AdditionalData
    {
        [JsonProperty("maskedPan", NullValueHandling = NullValueHandling.Ignore)]
        public string MaskedPan { get; set; }
        [JsonProperty("functionCode", NullValueHandling = NullValueHandling.Ignore)]
        public string FunctionCode { get; set; }
        [JsonProperty("authorizationCode", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorizationCode { get; set; }
        [JsonProperty("cardType", NullValueHandling = NullValueHandling.Ignore)]
        public string CardType { get; set; }
        [JsonProperty("transactionTime", NullValueHandling = NullValueHandling.Ignore)]
        public string TransactionTime { get; set; }
        [JsonProperty("threeDS", NullValueHandling = NullValueHandling.Ignore)]
        public string ThreeDS { get; set; }
        [JsonProperty("authorizationStatus", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorizationStatus { get; set; }
        [JsonProperty("cardId4", NullValueHandling = NullValueHandling.Ignore)]
        public string CardId4 { get; set; }
        [JsonProperty("cardExpiryDate", NullValueHandling = NullValueHandling.Ignore)]
        public string CardExpiryDate { get; set; }
        [JsonProperty("rrn", NullValueHandling = NullValueHandling.Ignore)]
        public string Rrn { get; set; }
        [JsonProperty("messageReasonCode", NullValueHandling = NullValueHandling.Ignore)]
        public string MessageReasonCode { get; set; }
        [JsonProperty("omnichannelId", NullValueHandling = NullValueHandling.Ignore)]
        public string OmnichannelId { get; set; }
        [JsonProperty("posDataCode", NullValueHandling = NullValueHandling.Ignore)]
        public string PosDataCode { get; set; }
        [JsonProperty("cardId", NullValueHandling = NullValueHandling.Ignore)]
        public string CardId { get; set; }
        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get; set; }
    }

    /// <summary>
    /// Reduced customer data inside an Operation; only email and name are read, and other keys in
    /// that JSON object are skipped.
    /// </summary>
    public class PCustomerInfo
    {
        [JsonProperty("cardHolderEmail", NullValueHandling = NullValueHandling.Ignore)]
        public string CardHolderEmail { get; set; }
        [JsonProperty("cardHolderName", NullValueHandling = NullValueHandling.Ignore)]
        public string CardHolderName { get; set; }
    }

    /// <summary>
    /// One entry of PaymentResult.Operations; every scalar is a string, so amounts and times arrive
    /// as text for the caller to convert.
    /// </summary>
    public class Operation
    {
        [JsonProperty("additionalData", NullValueHandling = NullValueHandling.Ignore)]
        public AdditionalData AdditionalData { get; set; }
        [JsonProperty("cancelledOperationId", NullValueHandling = NullValueHandling.Ignore)]
        public string CancelledOperationId { get; set; }
        [JsonProperty("channel", NullValueHandling = NullValueHandling.Ignore)]
        public string Channel { get; set; }
        [JsonProperty("customerInfo", NullValueHandling = NullValueHandling.Ignore)]
        public PCustomerInfo CustomerInfo { get; set; }
        [JsonProperty("operationAmount", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationAmount { get; set; }
        [JsonProperty("operationCurrency", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationCurrency { get; set; }
        [JsonProperty("operationId", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationId { get; set; }
        [JsonProperty("operationResult", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationResult { get; set; }
        [JsonProperty("operationTime", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationTime { get; set; }
        [JsonProperty("operationType", NullValueHandling = NullValueHandling.Ignore)]
        public string OperationType { get; set; }
        [JsonProperty("orderId", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderId { get; set; }
        [JsonProperty("paymentCircuit", NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentCircuit { get; set; }
        [JsonProperty("paymentEndToEndId", NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentEndToEndId { get; set; }
        [JsonProperty("paymentInstrumentInfo", NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentInstrumentInfo { get; set; }
        [JsonProperty("paymentMethod", NullValueHandling = NullValueHandling.Ignore)]
        public string PaymentMethod { get; set; }
        [JsonProperty("warnings", NullValueHandling = NullValueHandling.Ignore)]
        public List<object> Warnings { get; set; }
    }

    /// <summary>
    /// The order as echoed back in OrderStatus. It reuses the request-side CustomerInfo, so a reply
    /// without homePhone or workPhone leaves them at 0.
    /// </summary>
    public class POrder
    {
        [JsonProperty("amount", NullValueHandling = NullValueHandling.Ignore)]
        public string Amount { get; set; }
        [JsonProperty("currency", NullValueHandling = NullValueHandling.Ignore)]
        public string Currency { get; set; }
        [JsonProperty("customerInfo", NullValueHandling = NullValueHandling.Ignore)]
        public CustomerInfo CustomerInfo { get; set; }
        [JsonProperty("orderId", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderId { get; set; }
        /// <summary>
        /// List&lt;object&gt; here, where NexiOrder uses List&lt;string&gt;, so elements keep their
        /// raw JSON types.
        /// </summary>
        [JsonProperty("termsAndConditionsIds", NullValueHandling = NullValueHandling.Ignore)]
        public List<object> TermsAndConditionsIds { get; set; }
        [JsonProperty("transactionSummary", NullValueHandling = NullValueHandling.Ignore)]
        public List<PTransactionSummary> TransactionSummary { get; set; }
    }

    /// <summary>
    /// Order totals and last operation from the reply; amounts and times stay strings, with no
    /// parsing in this class.
    /// </summary>
    public class OrderStatus
    {
        [JsonProperty("authorizedAmount", NullValueHandling = NullValueHandling.Ignore)]
        public string AuthorizedAmount { get; set; }
        [JsonProperty("capturedAmount", NullValueHandling = NullValueHandling.Ignore)]
        public string CapturedAmount { get; set; }
        [JsonProperty("lastOperationTime", NullValueHandling = NullValueHandling.Ignore)]
        public string LastOperationTime { get; set; }
        [JsonProperty("lastOperationType", NullValueHandling = NullValueHandling.Ignore)]
        public string LastOperationType { get; set; }
        [JsonProperty("order", NullValueHandling = NullValueHandling.Ignore)]
        public POrder? Order { get; set; }
    }

    /// <summary>
    /// Top-level reply of a payment query: the operation list plus the order status. A key missing
    /// from the JSON leaves its property null, so both can be null after deserialization.
    /// </summary>
    public class PaymentResult
    {
        [JsonProperty("operations", NullValueHandling = NullValueHandling.Ignore)]
        public List<Operation> Operations { get; set; }
        [JsonProperty("orderStatus", NullValueHandling = NullValueHandling.Ignore)]
        public OrderStatus OrderStatus { get; set; }
    }

    /// <summary>
    /// Reply-side summary holding only a language, so nothing of the request's summaryList is
    /// carried back.
    /// </summary>
    public class PTransactionSummary
    {
        [JsonProperty("language", NullValueHandling = NullValueHandling.Ignore)]
        public string Language { get; set; }
    }

}
