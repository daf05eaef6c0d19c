// Stands in for the host's library Nop.Core: only the types and members that the plug-ins use.
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Nop.Core.Domain.Customers;
using Nop.Core.Domain.Localization;
using Nop.Data;
using Nop.Services.Localization;

namespace Nop.Core
{
    public abstract class BaseEntity
    {
        public int Id { get; set; }
    }

    public interface IWebHelper
    {
        string GetStoreLocation(bool? useSsl = null);
    }

    public interface IWorkContext
    {
        Task<Customer> GetCurrentCustomerAsync();
        Task<Language> GetWorkingLanguageAsync();
    }

    /// <summary>
    /// The current request's scheme://host/, or the shop's own address outside a request.
    /// </summary>
    public class WebHelper(IHttpContextAccessor httpContextAccessor, IServer server) : IWebHelper
    {
        /// <summary>
        /// useSsl is ignored in this stub, which takes the scheme from the request. In nopCommerce,
        /// by contrast, passing true asks for an https address.
        /// </summary>
        public string GetStoreLocation(bool? useSsl = null)
        {
            var request = httpContextAccessor.HttpContext?.Request;
            if (request != null)
                return $"{request.Scheme}://{request.Host}/";
            return server.Features.Get<IServerAddressesFeature>().Addresses.First().TrimEnd('/') + "/";
        }
    }

    /// <summary>
    /// The customer is kept by a cookie; the working language is the one chosen by a cookie, else the first.
    /// </summary>
    public class WorkContext(IHttpContextAccessor httpContextAccessor, IRepository<Customer> customerRepository,
        ILanguageService languageService) : IWorkContext
    {
        public const string CustomerCookie = "Nop.Customer";
        public const string LanguageCookie = "Nop.Language";

        public async Task<Customer> GetCurrentCustomerAsync()
        {
            var context = httpContextAccessor.HttpContext;
            if (context?.Items[CustomerCookie] is Customer current)
                return current;
            Guid.TryParse(context?.Request.Cookies[CustomerCookie], out var guid);
            var customer = customerRepository.Table.FirstOrDefault(c => c.CustomerGuid == guid);
            if (customer == null)
            {
                customer = new Customer { CustomerGuid = Guid.NewGuid() };
                await customerRepository.InsertAsync(customer);
                context?.Response.Cookies.Append(CustomerCookie, customer.CustomerGuid.ToString());
            }
            if (context != null)
                context.Items[CustomerCookie] = customer;
            return customer;
        }

        public async Task<Language> GetWorkingLanguageAsync()
        {
            var languages = await languageService.GetAllLanguagesAsync();
            var culture = httpContextAccessor.HttpContext?.Request.Cookies[LanguageCookie];
            return languages.FirstOrDefault(l => l.LanguageCulture == culture) ?? languages[0];
        }
    }
}

namespace Nop.Core.Configuration
{
    public interface ISettings
    {
    }
}

namespace Nop.Core.Domain.Customers
{
    public class Customer : BaseEntity
    {
        public Guid CustomerGuid { get; set; }
    }
}

namespace Nop.Core.Domain.Localization
{
    public class Language : BaseEntity
    {
        public string LanguageCulture { get; set; }
        public string UniqueSeoCode { get; set; }
    }
}

namespace Nop.Core.Domain.Logging
{
    public enum LogLevel
    {
        Debug = 10,
        Information = 20,
        Warning = 30,
        Error = 40,
        Fatal = 50
    }
}

namespace Nop.Core.Domain.Common
{
    public class Address : BaseEntity
    {
        public string Email { get; set; }
        public int? CountryId { get; set; }
        public string City { get; set; }
        public string Address1 { get; set; }
        public string ZipPostalCode { get; set; }
    }
}

namespace Nop.Core.Domain.Directory
{
    public class Country : BaseEntity
    {
        public string Name { get; set; }
        public string TwoLetterIsoCode { get; set; }
    }
}

namespace Nop.Core.Domain.Orders
{
    public class Order : BaseEntity
    {
        public Guid OrderGuid { get; set; }
        public int CustomerId { get; set; }
        public int BillingAddressId { get; set; }
        public string PaymentMethodSystemName { get; set; }
        public decimal OrderTotal { get; set; }
        public Nop.Core.Domain.Payments.PaymentStatus PaymentStatus { get; set; }
        public string AuthorizationTransactionId { get; set; }
        public string CustomValuesXml { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public class OrderNote : BaseEntity
    {
        public int OrderId { get; set; }
        public string Note { get; set; }
        public bool DisplayToCustomer { get; set; }
        public DateTime CreatedOnUtc { get; set; }
    }

    public enum ShoppingCartType
    {
        ShoppingCart = 1
    }

    public class ShoppingCartItem : BaseEntity
    {
        public int CustomerId { get; set; }
        public ShoppingCartType ShoppingCartType { get; set; }
        public decimal CustomerEnteredPrice { get; set; }
        public int Quantity { get; set; }
    }
}

namespace Nop.Core.Domain.Payments
{
    public enum PaymentStatus
    {
        Pending = 10,
        Authorized = 20,
        Paid = 30,
        PartiallyRefunded = 35,
        Refunded = 40,
        Voided = 50
    }

    /// <summary>
    /// This class is empty in the stub, unlike nopCommerce's PaymentSettings, which holds values
    /// such as the active payment methods.
    /// </summary>
    public class PaymentSettings : Nop.Core.Configuration.ISettings
    {
    }
}
