using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Nop.Core;
using Nop.Plugin.Payments.CardLink.Controllers;
using Nop.Services.Configuration;
using Nop.Services.Localization;
using Nop.Services.Orders;
using Nop.Services.Payments;
using System.ComponentModel.DataAnnotations;

namespace Nop.Plugin.Payments.CardLink
{
}
