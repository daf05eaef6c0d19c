/*
 * Plain property bag holding s, t, lang, a message string and an integer OrderId.
 */
using Newtonsoft.Json;
using System;

namespace Nop.Plugin.Payments.Nexi
{
    public class NexiModel
    {
        public long s { get; set; }
        public Guid t { get; set; }
        public string lang { get; set; }
        public String message { get; set; }
        public int OrderId { get; set; }
       
    }

}
