// Stand-in for Microsoft.Extensions.DependencyInjection.BlazorWebViewServiceCollectionExtensions
// (WPF flavour): registers the services Blazor needs inside a WebView.
namespace Microsoft.Extensions.DependencyInjection;

public static class BlazorWebViewServiceCollectionExtensions
{
    public static IServiceCollection AddWpfBlazorWebView(this IServiceCollection services)
    {
        return services.AddBlazorWebView();
    }
}
