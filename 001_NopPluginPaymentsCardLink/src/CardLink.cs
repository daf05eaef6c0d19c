/*
 * Declares the enums the plugin settings use: card type, transaction mode and licence result.
 * TransactMode numbering starts at 1, so Capture is 1 and Authorize is 2, and that number is sent
 * to the bank as trType.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Plugin.Payments.CardLink.Controllers;
using Nop.Plugin.Payments.CardLink.Models;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;

namespace Nop.Plugin.Payments.CardLink
{
    public enum PaymentType
    {
        Visa,
        VisaElectron,
        MasterCard,
        Maestro,
    };

    public enum TransactMode
    {
        Capture = 1,
        Authorize,
    };

    public enum LicType
    {
        Full,
        Trial,
        Demo,
        Free,
        Error,
    };
}
