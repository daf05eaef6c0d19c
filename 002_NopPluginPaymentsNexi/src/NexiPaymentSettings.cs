/*
 * Plugin settings stored through the setting service: capture mode, additional fee, API key,
 * gateway base URL and activation code.
 */
using Nop.Core.Configuration;


namespace Nop.Plugin.Payments.Nexi
{
    public class NexiPaymentSettings : ISettings
    {        
        
        public TransactMode CaptureType { get; set; }
        public decimal AdditionalFee { get; set; }
        public string ApiKey { get; set; }
        public string BaseURL { get; set; }
        public string ActivationCode { get; set; }

    }
}
