// Stands in for the host's library Nop.Services: the services the plug-ins call, with in-memory
// implementations whose state lives as long as the process.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Xml.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Common;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Directory;
using Nop.Core.Domain.Localization;
using Nop.Core.Domain.Orders;
using Nop.Core.Domain.Payments;
using Nop.Data;
using Nop.Services.Payments;
using NopLogLevel = Nop.Core.Domain.Logging.LogLevel;

namespace Nop.Services.Configuration
{
    public interface ISettingService
    {
        Task<T> LoadSettingAsync<T>() where T : ISettings, new();
        Task<ISettings> LoadSettingAsync(Type type);
        Task SaveSettingAsync<T>(T settings) where T : ISettings, new();
        void SaveSetting<T>(T settings) where T : ISettings, new();
        Task DeleteSettingAsync<T>() where T : ISettings, new();
    }

    /// <summary>
    /// Keeps each settings class as JSON; a class never saved loads with its defaults.
    /// </summary>
    public class SettingService : ISettingService
    {
        private readonly ConcurrentDictionary<Type, string> _settings = new();

        public async Task<T> LoadSettingAsync<T>() where T : ISettings, new() => (T)await LoadSettingAsync(typeof(T));

        public Task<ISettings> LoadSettingAsync(Type type) => Task.FromResult(_settings.TryGetValue(type, out var json)
            ? (ISettings)JsonSerializer.Deserialize(json, type)
            : (ISettings)Activator.CreateInstance(type));

        public Task SaveSettingAsync<T>(T settings) where T : ISettings, new()
        {
            SaveSetting(settings);
            return Task.CompletedTask;
        }

        public void SaveSetting<T>(T settings) where T : ISettings, new() => _settings[typeof(T)] = JsonSerializer.Serialize(settings);

        public Task DeleteSettingAsync<T>() where T : ISettings, new()
        {
            _settings.TryRemove(typeof(T), out _);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Localization
{
    public interface ILanguageService
    {
        Task<IList<Language>> GetAllLanguagesAsync();
    }

    public class LanguageService : ILanguageService
    {
        /// <summary>
        /// Only these two languages exist in this stub, unlike nopCommerce, which reads its
        /// languages from the database.
        /// </summary>
        private readonly IList<Language> _languages = new List<Language>
        {
            new() { Id = 1, LanguageCulture = "en-US", UniqueSeoCode = "en" },
            new() { Id = 2, LanguageCulture = "el-GR", UniqueSeoCode = "el" }
        };

        public Task<IList<Language>> GetAllLanguagesAsync() => Task.FromResult(_languages);
    }

    public interface ILocalizationService
    {
        Task<string> GetResourceAsync(string resourceKey);
        Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null);
        Task DeleteLocaleResourcesAsync(string resourceNamePrefix);
    }

    /// <summary>
    /// Texts by language; without a language id they are written for every language. A missing text reads as its key.
    /// </summary>
    public class LocalizationService(IWorkContext workContext, ILanguageService languageService) : ILocalizationService
    {
        private readonly ConcurrentDictionary<(int LanguageId, string Key), string> _resources = new();

        public async Task<string> GetResourceAsync(string resourceKey)
        {
            var language = await workContext.GetWorkingLanguageAsync();
            return _resources.TryGetValue((language.Id, resourceKey.ToLowerInvariant()), out var value) ? value : resourceKey;
        }

        public async Task AddOrUpdateLocaleResourceAsync(IDictionary<string, string> resources, int? languageId = null)
        {
            var languageIds = languageId.HasValue
                ? new List<int> { languageId.Value }
                : (await languageService.GetAllLanguagesAsync()).Select(l => l.Id).ToList();
            foreach (var id in languageIds)
                foreach (var resource in resources)
                    _resources[(id, resource.Key.ToLowerInvariant())] = resource.Value;
        }

        public Task DeleteLocaleResourcesAsync(string resourceNamePrefix)
        {
            foreach (var key in _resources.Keys.Where(k => k.Key.StartsWith(resourceNamePrefix.ToLowerInvariant())))
                _resources.TryRemove(key, out _);
            return Task.CompletedTask;
        }
    }
}

namespace Nop.Services.Logging
{
    public interface ILogger
    {
        Task InsertLogAsync(NopLogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null);
        void InsertLog(NopLogLevel logLevel, string shortMessage, string fullMessage = "");
    }

    /// <summary>
    /// Writes the entries to the shop's log.
    /// </summary>
    public class DefaultLogger(ILogger<DefaultLogger> logger) : ILogger
    {
        /// <summary>
        /// The customer argument is dropped in this stub, unlike nopCommerce, which stores the
        /// customer with the log entry.
        /// </summary>
        public Task InsertLogAsync(NopLogLevel logLevel, string shortMessage, string fullMessage = "", Customer customer = null)
        {
            InsertLog(logLevel, shortMessage, fullMessage);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Debug comes out as Information and Fatal as Error in this stub, unlike nopCommerce,
        /// which keeps each entry's own level.
        /// </summary>
        public void InsertLog(NopLogLevel logLevel, string shortMessage, string fullMessage = "") =>
            logger.Log(logLevel >= NopLogLevel.Error ? LogLevel.Error : logLevel == NopLogLevel.Warning ? LogLevel.Warning : LogLevel.Information,
                "{Short} {Full}", shortMessage, fullMessage);
    }
}

namespace Nop.Services.Messages
{
    public interface INotificationService
    {
        void SuccessNotification(string message);
        void ErrorNotification(string message);
    }

    /// <summary>
    /// Writes the notifications to the shop's log.
    /// </summary>
    public class NotificationService(ILogger<NotificationService> logger) : INotificationService
    {
        /// <summary>
        /// Notifications never reach the user here, unlike nopCommerce, which keeps them to show on
        /// the next page.
        /// </summary>
        public void SuccessNotification(string message) => logger.LogInformation("Notification: {Message}", message);

        public void ErrorNotification(string message) => logger.LogError("Notification: {Message}", message);
    }
}

namespace Nop.Services.Common
{
    public interface IAddressService
    {
        Task<Address> GetAddressByIdAsync(int addressId);
        Task InsertAddressAsync(Address address);
    }

    public class AddressService(IRepository<Address> addressRepository) : IAddressService
    {
        public Task<Address> GetAddressByIdAsync(int addressId) => addressRepository.GetByIdAsync(addressId);

        public Task InsertAddressAsync(Address address) => addressRepository.InsertAsync(address);
    }
}

namespace Nop.Services.Directory
{
    public interface ICountryService
    {
        Task<IList<Country>> GetAllCountriesAsync();
        Task<Country> GetCountryByAddressAsync(Address address);
    }

    public class CountryService : ICountryService
    {
        /// <summary>
        /// Only these two countries exist in this stub, unlike nopCommerce, which reads its
        /// countries from the database.
        /// </summary>
        private readonly IList<Country> _countries = new List<Country>
        {
            new() { Id = 1, Name = "Greece", TwoLetterIsoCode = "GR" },
            new() { Id = 2, Name = "Cyprus", TwoLetterIsoCode = "CY" }
        };

        public Task<IList<Country>> GetAllCountriesAsync() => Task.FromResult(_countries);

        public Task<Country> GetCountryByAddressAsync(Address address) =>
            Task.FromResult(_countries.FirstOrDefault(c => c.Id == address?.CountryId));
    }
}

namespace Nop.Services.Orders
{
    public interface IOrderService
    {
        Task<Order> GetOrderByIdAsync(int orderId);
        Task InsertOrderAsync(Order order);
        Task UpdateOrderAsync(Order order);
        Task InsertOrderNoteAsync(OrderNote orderNote);
        Task<IList<OrderNote>> GetOrderNotesByOrderIdAsync(int orderId);
    }

    /// <summary>
    /// The orders are kept in memory as the same objects, so an update has nothing more to write.
    /// </summary>
    public class OrderService(IRepository<Order> orderRepository, IRepository<OrderNote> orderNoteRepository) : IOrderService
    {
        public Task<Order> GetOrderByIdAsync(int orderId) => orderRepository.GetByIdAsync(orderId);

        public Task InsertOrderAsync(Order order) => orderRepository.InsertAsync(order);

        public Task UpdateOrderAsync(Order order) => Task.CompletedTask;

        public Task InsertOrderNoteAsync(OrderNote orderNote) => orderNoteRepository.InsertAsync(orderNote);

        public Task<IList<OrderNote>> GetOrderNotesByOrderIdAsync(int orderId) =>
            Task.FromResult<IList<OrderNote>>(orderNoteRepository.Table.Where(n => n.OrderId == orderId).ToList());
    }

    public interface IOrderProcessingService
    {
        Task MarkOrderAsPaidAsync(Order order);
    }

    public class OrderProcessingService(IOrderService orderService) : IOrderProcessingService
    {
        /// <summary>
        /// Only the status and a note are set here, with no check that the order may be marked
        /// paid. nopCommerce instead refuses an order that cannot be marked paid and also records
        /// the paid date.
        /// </summary>
        public async Task MarkOrderAsPaidAsync(Order order)
        {
            order.PaymentStatus = PaymentStatus.Paid;
            await orderService.UpdateOrderAsync(order);
            await orderService.InsertOrderNoteAsync(new OrderNote { OrderId = order.Id, Note = "Order has been marked as paid", CreatedOnUtc = DateTime.UtcNow });
        }
    }

    public interface IOrderTotalCalculationService
    {
        Task<(decimal? shoppingCartTotal, decimal discountAmount)> GetShoppingCartTotalAsync(IList<ShoppingCartItem> cart);
        Task<decimal> CalculatePaymentAdditionalFeeAsync(IList<ShoppingCartItem> cart, decimal fee, bool usePercentage);
    }

    public class OrderTotalCalculationService : IOrderTotalCalculationService
    {
        /// <summary>
        /// The total is each item's entered price times its quantity, with a zero discount. Unlike
        /// nopCommerce, no product prices, discounts, shipping or tax enter the total.
        /// </summary>
        public Task<(decimal? shoppingCartTotal, decimal discountAmount)> GetShoppingCartTotalAsync(IList<ShoppingCartItem> cart) =>
            Task.FromResult<(decimal?, decimal)>((cart.Sum(item => item.CustomerEnteredPrice * item.Quantity), 0));

        public async Task<decimal> CalculatePaymentAdditionalFeeAsync(IList<ShoppingCartItem> cart, decimal fee, bool usePercentage) =>
            usePercentage ? Math.Round((await GetShoppingCartTotalAsync(cart)).shoppingCartTotal.Value * fee / 100, 2) : fee;
    }

    public interface IShoppingCartService
    {
        Task<IList<ShoppingCartItem>> GetShoppingCartAsync(Customer customer, ShoppingCartType? shoppingCartType = null);
        Task AddToCartAsync(Customer customer, ShoppingCartType shoppingCartType, decimal customerEnteredPrice, int quantity = 1);
        Task ClearShoppingCartAsync(Customer customer);
    }

    public class ShoppingCartService(IRepository<ShoppingCartItem> cartRepository) : IShoppingCartService
    {
        public Task<IList<ShoppingCartItem>> GetShoppingCartAsync(Customer customer, ShoppingCartType? shoppingCartType = null) =>
            Task.FromResult<IList<ShoppingCartItem>>(cartRepository.Table
                .Where(i => i.CustomerId == customer.Id && (shoppingCartType == null || i.ShoppingCartType == shoppingCartType)).ToList());

        public Task AddToCartAsync(Customer customer, ShoppingCartType shoppingCartType, decimal customerEnteredPrice, int quantity = 1) =>
            cartRepository.InsertAsync(new ShoppingCartItem
            {
                CustomerId = customer.Id, ShoppingCartType = shoppingCartType, CustomerEnteredPrice = customerEnteredPrice, Quantity = quantity
            });

        public async Task ClearShoppingCartAsync(Customer customer)
        {
            foreach (var item in await GetShoppingCartAsync(customer))
                await cartRepository.DeleteAsync(item);
        }
    }
}

namespace Nop.Services.Plugins
{
    public interface IPlugin
    {
        string GetConfigurationPageUrl();
        Task InstallAsync();
        Task UninstallAsync();
    }

    public abstract class BasePlugin : IPlugin
    {
        public virtual string GetConfigurationPageUrl() => null;

        public virtual Task InstallAsync() => Task.CompletedTask;

        public virtual Task UninstallAsync() => Task.CompletedTask;
    }
}

namespace Nop.Services.Cms
{
    public interface IWidgetPlugin : Nop.Services.Plugins.IPlugin
    {
        Task<IList<string>> GetWidgetZonesAsync();
        Type GetWidgetViewComponent(string widgetZone);
    }
}

namespace Nop.Services.Payments
{
    public enum PaymentMethodType
    {
        Unknown = 0,
        Standard = 10,
        Redirection = 15,
        Button = 20
    }

    public enum RecurringPaymentType
    {
        NotSupported = 0,
        Manual = 10,
        Automatic = 20
    }

    public interface IPaymentMethod : Nop.Services.Plugins.IPlugin
    {
        Task<bool> HidePaymentMethodAsync(IList<ShoppingCartItem> cart);
        Task<decimal> GetAdditionalHandlingFeeAsync(IList<ShoppingCartItem> cart);
        Task<string> GetPaymentMethodDescriptionAsync();
        Type GetPublicViewComponent();
        Task<IList<string>> ValidatePaymentFormAsync(IFormCollection form);
        Task<ProcessPaymentRequest> GetPaymentInfoAsync(IFormCollection form);
        Task<ProcessPaymentResult> ProcessPaymentAsync(ProcessPaymentRequest processPaymentRequest);
        Task PostProcessPaymentAsync(PostProcessPaymentRequest postProcessPaymentRequest);
        Task<RefundPaymentResult> RefundAsync(RefundPaymentRequest refundPaymentRequest);
    }

    public interface IPaymentService
    {
        string SerializeCustomValues(ProcessPaymentRequest request);
        Dictionary<string, object> DeserializeCustomValues(Order order);
    }

    /// <summary>
    /// Carries a payment request's custom values onto its order as XML.
    /// </summary>
    public class PaymentService : IPaymentService
    {
        public string SerializeCustomValues(ProcessPaymentRequest request) =>
            new XElement("CustomValues", request.CustomValues.Select(v => new XElement("Value", new XAttribute("Key", v.Key), v.Value))).ToString();

        public Dictionary<string, object> DeserializeCustomValues(Order order) => string.IsNullOrEmpty(order.CustomValuesXml)
            ? new Dictionary<string, object>()
            : XElement.Parse(order.CustomValuesXml).Elements().ToDictionary(e => (string)e.Attribute("Key"), e => (object)e.Value);
    }

    public abstract class PaymentResult
    {
        public IList<string> Errors { get; set; } = new List<string>();
        public bool Success => !Errors.Any();
    }

    public class ProcessPaymentRequest
    {
        public Dictionary<string, object> CustomValues { get; set; } = new();
    }

    public class ProcessPaymentResult : PaymentResult
    {
        public PaymentStatus NewPaymentStatus { get; set; } = PaymentStatus.Pending;
    }

    public class PostProcessPaymentRequest
    {
        public Order Order { get; set; }
    }

    public class CapturePaymentRequest
    {
        public Order Order { get; set; }
    }

    public class CapturePaymentResult : PaymentResult
    {
    }

    public class RefundPaymentRequest
    {
        public Order Order { get; set; }
        public decimal AmountToRefund { get; set; }
        public bool IsPartialRefund { get; set; }
    }

    public class RefundPaymentResult : PaymentResult
    {
        public PaymentStatus NewPaymentStatus { get; set; } = PaymentStatus.Pending;
    }

    public class VoidPaymentRequest
    {
        public Order Order { get; set; }
    }

    public class VoidPaymentResult : PaymentResult
    {
    }

    public class CancelRecurringPaymentRequest
    {
        public Order Order { get; set; }
    }

    public class CancelRecurringPaymentResult : PaymentResult
    {
    }
}
