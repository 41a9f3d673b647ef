/*
 * Registers the login services. Options are built and validated at once, so bad settings throw
 * while services are being added. The code sets up an OpenIddict client for password and
 * refresh-token grants against one issuer, and registers the file store, authentication and token
 * services, the typed ApiClient with its auth handler, and the coordinator. All of these are
 * singletons except the transient handler.
 */
using Talredex.Client.Auth;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using OpenIddict.Client;

namespace Talredex.Client.Login;

public static class TalredexLoginServiceCollectionExtensions
{
    public static IServiceCollection AddTalredexLogin(this IServiceCollection services, Action<TalredexLoginOptions> configure)
    {
        var options = new TalredexLoginOptions();
        configure(options);
        // Throws InvalidOperationException from AddTalredexLogin itself, before any container is
        // built.
        options.Validate();

        services.AddSingleton(options);
        // Registered under its own type so it can be injected without the full options.
        services.AddSingleton(options.ApiLogging);

        services.AddOpenIddict()
            .AddClient(openIdOptions =>
            {
                openIdOptions.AllowPasswordFlow()
                    .AllowRefreshTokenFlow();

                // Ephemeral keys live only in memory and are regenerated each time the process
                // starts.
                openIdOptions.AddEphemeralEncryptionKey()
                    .AddEphemeralSigningKey();

                // A refused grant keeps the server's own error description (for example a wrong
                // password), which the client's built-in handler would replace with its own text.
                openIdOptions.AddEventHandler<OpenIddictClientEvents.HandleTokenResponseContext>(handler => handler
                    .UseInlineHandler(context =>
                    {
                        if (!string.IsNullOrEmpty(context.Response.Error))
                            context.Reject(context.Response.Error, context.Response.ErrorDescription, context.Response.ErrorUri);
                        return default;
                    })
                    .SetOrder(OpenIddictClientHandlers.Exchange.HandleErrorResponse.Descriptor.Order - 1)
                    .SetType(OpenIddictClientHandlerType.Custom));

                openIdOptions.UseSystemNetHttp()
                    .SetProductInformation(typeof(TalredexLoginServiceCollectionExtensions).Assembly);

                // One registration with issuer, provider name and client ID. No client secret is
                // set here.
                var registration = new OpenIddictClientRegistration
                {
                    Issuer = options.AuthIssuer,
                    ProviderName = options.ProviderName,
                    ClientId = options.ClientId
                };

                foreach (var scope in options.Scopes)
                    registration.Scopes.Add(scope);

                openIdOptions.AddRegistration(registration);
            });

        // The factory captures the folder and file name from the options validated above.
        services.AddSingleton(provider =>
        {
            var logger = provider.GetRequiredService<ILogger<LocalFileStore>>();
            return new LocalFileStore(options.LocalStorageFolder, options.LocalStorageFileName, logger);
        });

        services.AddSingleton<ITalredexLoginStore, LocalFileTalredexLoginStore>();
        services.AddSingleton<ITalredexAuthenticator, PasswordGrantTalredexAuthenticator>();
        services.AddSingleton<ITalredexTokenService, TalredexTokenService>();
        services.AddSingleton<ITalredexAccessTokenProvider, TalredexAccessTokenProvider>();
        services.AddSingleton<IUserTokenService, TalredexUserTokenServiceAdapter>();
        // Transient because IHttpClientFactory builds a new handler pipeline for each handler
        // lifetime.
        services.AddTransient<AuthTokenHandler>();

        services.AddHttpClient<ApiClient>(client =>
        {
            client.BaseAddress = options.ApiBaseUri;
            // ApiClient.DefaultTimeout is read as a number of seconds.
            client.Timeout = TimeSpan.FromSeconds(ApiClient.DefaultTimeout);
            client.DefaultRequestHeaders.Add("User-Agent", $"{options.AppName} {options.AppVersion}");
            client.DefaultRequestHeaders.Add("Accept", "application/json");
        }).AddHttpMessageHandler<AuthTokenHandler>();

        services.AddSingleton<UserWebQuery>();
        services.AddSingleton<ITalredexCommanderFactory, TalredexCommanderFactory>();
        // A singleton, so one login session state is shared across the whole application.
        services.AddSingleton<ITalredexLoginCoordinator, TalredexLoginCoordinator>();
        return services;
    }
}
