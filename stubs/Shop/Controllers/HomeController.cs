// Stands in for the host program's pages: product, cart, checkout, order and plug-in admin.
using Microsoft.AspNetCore.Mvc;
using Nop.Core;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Directory;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Web.Framework.Infrastructure;
using Nop.Web.Models.Catalog;

namespace Shop.Controllers;

/// <summary>
/// Serves the pages that exercise the plug-ins: product widgets, cart, checkout, order
/// confirmation, refunds and plug-in install, each resolving only the installed plug-ins from the
/// request's services.
/// </summary>
public record WidgetModel(Type Component, string Zone, object Data);

public record MethodModel(PluginDescriptor Descriptor, IPaymentMethod Method, string Description, decimal Fee);

public class HomeController(List<PluginDescriptor> plugins, IWorkContext workContext, IShoppingCartService shoppingCartService,
    IOrderTotalCalculationService orderTotalCalculationService, IOrderService orderService, IPaymentService paymentService,
    IAddressService addressService, ICountryService countryService) : Controller
{
    public IActionResult Index() => View();

    public IActionResult Language(string culture)
    {
        Response.Cookies.Append(WorkContext.LanguageCookie, culture);
        return RedirectToAction("Index");
    }

    /// <summary>
    /// A product at the price given; any other value in the query is one of its custom properties.
    /// </summary>
    public async Task<IActionResult> Product(decimal price)
    {
        var properties = Request.Query.Where(q => q.Key != "price").ToDictionary(q => q.Key, q => q.Value.ToString());
        var details = new ProductDetailsModel { ProductPrice = { PriceValue = price }, CustomProperties = properties };
        var overview = new ProductOverviewModel { ProductPrice = { PriceValue = price }, CustomProperties = properties };
        var widgets = new List<WidgetModel>();
        foreach (var (_, widget) in plugins.Installed<IWidgetPlugin>(HttpContext.RequestServices))
            foreach (var zone in await widget.GetWidgetZonesAsync())
                widgets.Add(new WidgetModel(widget.GetWidgetViewComponent(zone), zone,
                    zone == PublicWidgetZones.ProductDetailsOverviewBottom ? details : overview));
        ViewBag.Price = price;
        return View(widgets);
    }

    [HttpPost]
    public async Task<IActionResult> AddToCart(decimal price)
    {
        await shoppingCartService.AddToCartAsync(await workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart, price);
        return RedirectToAction("Checkout");
    }

    /// <summary>
    /// The methods that are not hidden, and the payment info of the one chosen.
    /// </summary>
    public async Task<IActionResult> Checkout(string method)
    {
        var cart = await shoppingCartService.GetShoppingCartAsync(await workContext.GetCurrentCustomerAsync(), ShoppingCartType.ShoppingCart);
        var methods = new List<MethodModel>();
        foreach (var (descriptor, payment) in plugins.Installed<IPaymentMethod>(HttpContext.RequestServices))
            if (!await payment.HidePaymentMethodAsync(cart))
                methods.Add(new MethodModel(descriptor, payment, await payment.GetPaymentMethodDescriptionAsync(), await payment.GetAdditionalHandlingFeeAsync(cart)));
        ViewBag.Total = (await orderTotalCalculationService.GetShoppingCartTotalAsync(cart)).shoppingCartTotal;
        method ??= methods.FirstOrDefault()?.Descriptor.SystemName;
        ViewBag.Method = method;
        ViewBag.Component = plugins.Installed<IPaymentMethod>(HttpContext.RequestServices)
            .FirstOrDefault(p => p.Descriptor.SystemName == method).Plugin?.GetPublicViewComponent();
        ViewBag.Countries = await countryService.GetAllCountriesAsync();
        return View(methods);
    }

    /// <summary>
    /// Places the order with the posted method, processes its payment and lets the method redirect.
    /// </summary>
    [HttpPost]
    public async Task<IActionResult> Confirm(string method, Address address)
    {
        var (_, payment) = plugins.Installed<IPaymentMethod>(HttpContext.RequestServices).FirstOrDefault(p => p.Descriptor.SystemName == method);
        if (payment == null)
            return View("Message", $"No payment method {method}");
        var request = await payment.GetPaymentInfoAsync(Request.Form);
        var errors = await payment.ValidatePaymentFormAsync(Request.Form);
        if (errors.Any())
            return View("Message", string.Join("; ", errors));

        var customer = await workContext.GetCurrentCustomerAsync();
        var cart = await shoppingCartService.GetShoppingCartAsync(customer, ShoppingCartType.ShoppingCart);
        await addressService.InsertAddressAsync(address);
        // nopCommerce places orders through IOrderProcessingService.PlaceOrderAsync, which runs
        // ProcessPaymentAsync first and saves the order only if that succeeds; this stub saves the
        // order before processing, so a failed payment leaves a Pending order behind.
        var order = new Order
        {
            OrderGuid = Guid.NewGuid(),
            CustomerId = customer.Id,
            BillingAddressId = address.Id,
            PaymentMethodSystemName = method,
            OrderTotal = (await orderTotalCalculationService.GetShoppingCartTotalAsync(cart)).shoppingCartTotal.Value + await payment.GetAdditionalHandlingFeeAsync(cart),
            PaymentStatus = PaymentStatus.Pending,
            CustomValuesXml = paymentService.SerializeCustomValues(request),
            CreatedOnUtc = DateTime.UtcNow
        };
        await orderService.InsertOrderAsync(order);
        var result = await payment.ProcessPaymentAsync(request);
        if (!result.Success)
            return View("Message", string.Join("; ", result.Errors));
        order.PaymentStatus = result.NewPaymentStatus;
        await shoppingCartService.ClearShoppingCartAsync(customer);
        try
        {
            await payment.PostProcessPaymentAsync(new PostProcessPaymentRequest { Order = order });
        }
        catch (Exception ex)
        {
            return View("Message", $"Order {order.Id}: the payment could not start: {ex.Message}");
        }
        if (Response.StatusCode == StatusCodes.Status302Found)
            return new EmptyResult();
        return RedirectToRoute("CheckoutCompleted", new { orderId = order.Id });
    }

    public async Task<IActionResult> Completed(int? orderId) => await Order(orderId ?? 0);

    /// <summary>
    /// An order with its status and notes; the admin refunds it from here.
    /// </summary>
    public async Task<IActionResult> Order(int id, string error = null)
    {
        var order = await orderService.GetOrderByIdAsync(id);
        if (order == null)
            return View("Message", "No order");
        ViewBag.Notes = await orderService.GetOrderNotesByOrderIdAsync(id);
        ViewBag.Error = error;
        return View("Order", order);
    }

    [HttpPost]
    public async Task<IActionResult> Refund(int id, decimal? amount)
    {
        var order = await orderService.GetOrderByIdAsync(id);
        var (_, payment) = plugins.Installed<IPaymentMethod>(HttpContext.RequestServices).FirstOrDefault(p => p.Descriptor.SystemName == order.PaymentMethodSystemName);
        // nopCommerce refunds through IOrderProcessingService.RefundAsync, which also adds to the
        // order's RefundedAmount and writes order notes; this stub only copies the new status, so
        // OrderTotal stays the base of every later refund.
        var result = await payment.RefundAsync(new RefundPaymentRequest
        {
            Order = order,
            AmountToRefund = amount ?? order.OrderTotal,
            IsPartialRefund = amount.HasValue && amount < order.OrderTotal
        });
        if (result.Success)
            order.PaymentStatus = result.NewPaymentStatus;
        return await Order(id, string.Join("; ", result.Errors));
    }

    public IActionResult Plugins() => View(plugins);

    [HttpPost]
    public async Task<IActionResult> Install(string systemName)
    {
        await Program.InstallAsync(HttpContext.RequestServices, plugins.First(p => p.SystemName == systemName));
        return RedirectToAction("Plugins");
    }

    [HttpPost]
    public async Task<IActionResult> Uninstall(string systemName)
    {
        var plugin = plugins.First(p => p.SystemName == systemName);
        await ((IPlugin)HttpContext.RequestServices.GetRequiredService(plugin.PluginType)).UninstallAsync();
        plugin.Installed = false;
        return RedirectToAction("Plugins");
    }
}
