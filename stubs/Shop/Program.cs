// Stands in for the host program: finds the plug-ins by their plugin.json, loads them, registers
// the in-memory services, installs the plug-ins and shows the few pages that let each job run.
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Unicode;
using FluentMigrator;
using Nop.Core;
using Nop.Core.Configuration;
using Nop.Core.Domain.Payments;
using Nop.Data;
using Nop.Data.Migrations;
using Nop.Services.Cms;
using Nop.Services.Common;
using Nop.Services.Configuration;
using Nop.Services.Directory;
using Nop.Services.Localization;
using Nop.Services.Logging;
using Nop.Services.Messages;
using Nop.Services.Orders;
using Nop.Services.Payments;
using Nop.Services.Plugins;
using Nop.Web.Framework.Mvc.Routing;

namespace Shop;

/// <summary>
/// A plug-in as its plugin.json describes it, with what the shop loaded of it.
/// </summary>
public class PluginDescriptor
{
    public string Group { get; set; }
    public string FriendlyName { get; set; }
    public string SystemName { get; set; }
    public string Version { get; set; }
    public string Description { get; set; }
    public int DisplayOrder { get; set; }
    public string FileName { get; set; }
    public Assembly Assembly { get; set; }
    public Type PluginType { get; set; }
    public bool Installed { get; set; }
}

public static class Program
{
    public static async Task Main(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        var plugins = Directory.GetFiles(Path.Combine(builder.Environment.ContentRootPath, "Plugins"), "plugin.json", SearchOption.AllDirectories)
            .Select(file =>
            {
                var plugin = JsonSerializer.Deserialize<PluginDescriptor>(File.ReadAllText(file));
                plugin.Assembly = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(file), plugin.FileName));
                plugin.PluginType = plugin.Assembly.GetTypes().First(t => typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract);
                return plugin;
            })
            .OrderBy(p => p.DisplayOrder).ToList();

        var services = builder.Services;
        var mvc = services.AddControllersWithViews().AddRazorRuntimeCompilation(options =>
        {
            foreach (var plugin in plugins)
                options.AdditionalReferencePaths.Add(plugin.Assembly.Location);
        });
        foreach (var plugin in plugins)
            mvc.AddApplicationPart(plugin.Assembly);

        services.AddSingleton(HtmlEncoder.Create(UnicodeRanges.All));
        services.AddHttpContextAccessor();
        services.AddSingleton(plugins);
        services.AddSingleton(typeof(IRepository<>), typeof(InMemoryRepository<>));
        services.AddSingleton<IWebHelper, WebHelper>();
        services.AddSingleton<IWorkContext, WorkContext>();
        services.AddSingleton<ISettingService, SettingService>();
        services.AddSingleton<ILanguageService, LanguageService>();
        services.AddSingleton<ILocalizationService, LocalizationService>();
        services.AddSingleton<Nop.Services.Logging.ILogger, DefaultLogger>();
        services.AddSingleton<INotificationService, NotificationService>();
        services.AddSingleton<IAddressService, AddressService>();
        services.AddSingleton<ICountryService, CountryService>();
        services.AddSingleton<IOrderService, OrderService>();
        services.AddSingleton<IOrderProcessingService, OrderProcessingService>();
        services.AddSingleton<IOrderTotalCalculationService, OrderTotalCalculationService>();
        services.AddSingleton<IShoppingCartService, ShoppingCartService>();
        services.AddSingleton<IPaymentService, PaymentService>();

        var types = plugins.SelectMany(p => p.Assembly.GetTypes()).Append(typeof(PaymentSettings)).Where(t => !t.IsAbstract).ToList();
        foreach (var type in types.Where(t => typeof(ISettings).IsAssignableFrom(t)))
            services.AddScoped(type, sp => sp.GetRequiredService<ISettingService>().LoadSettingAsync(type).Result);
        foreach (var plugin in plugins)
            services.AddScoped(plugin.PluginType);
        var routeProviders = types.Where(t => typeof(IRouteProvider).IsAssignableFrom(t))
            .Select(t => (IRouteProvider)Activator.CreateInstance(t)).OrderByDescending(r => r.Priority).ToList();

        var app = builder.Build();
        app.UseRouting();
        foreach (var routeProvider in routeProviders)
            routeProvider.RegisterRoutes(app);
        app.MapControllerRoute("areaRoute", "{area:exists}/{controller}/{action}/{id?}");
        app.MapControllerRoute("CheckoutCompleted", "checkout/completed/{orderId?}", new { controller = "Home", action = "Completed" });
        app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");

        await app.StartAsync();
        foreach (var plugin in plugins)
            await InstallAsync(app.Services, plugin);
        await app.WaitForShutdownAsync();
    }

    /// <summary>
    /// Installs a plug-in, then runs its update migrations.
    /// </summary>
    public static async Task InstallAsync(IServiceProvider services, PluginDescriptor plugin)
    {
        using var scope = services.CreateScope();
        await ((IPlugin)scope.ServiceProvider.GetRequiredService(plugin.PluginType)).InstallAsync();
        foreach (var type in plugin.Assembly.GetTypes().Where(t => t.GetCustomAttribute<NopMigrationAttribute>()?.TargetMigrationProcess == MigrationProcessType.Update))
            ((MigrationBase)ActivatorUtilities.CreateInstance(scope.ServiceProvider, type)).Up();
        // nopCommerce applies plug-in installs and uninstalls only after an application restart
        // and keeps the installed list in a file; this stub installs at once and keeps Installed
        // only in memory, so every start installs each plug-in again.
        plugin.Installed = true;
    }

    /// <summary>
    /// The installed plug-ins of a kind.
    /// </summary>
    public static IEnumerable<(PluginDescriptor Descriptor, T Plugin)> Installed<T>(this List<PluginDescriptor> plugins, IServiceProvider services) =>
        plugins.Where(p => p.Installed && typeof(T).IsAssignableFrom(p.PluginType)).Select(p => (p, (T)services.GetRequiredService(p.PluginType)));
}
