using Blazored.LocalStorage;
using GalaretkaManagerShared.Enums;
using GalaretkaManagerUI;
using GalaretkaManagerUI.Authentication;
using GalaretkaManagerUI.Services;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using Refit;

var builder = WebAssemblyHostBuilder.CreateDefault(args);
builder.RootComponents.Add<App>("#app");
builder.RootComponents.Add<HeadOutlet>("head::after");
Program.AddGalaretkaManagerUI(builder.Services);
await builder.Build().RunAsync();

public partial class Program
{
	/// <summary>
	/// Joins the UI's services. The API's base address is read from the setting
	/// GalaretkaManagerApiUri when the first client is made.
	/// </summary>
	public static void AddGalaretkaManagerUI(IServiceCollection services)
	{
		services.AddBlazoredLocalStorage();
		services.AddScoped<JwtAuthenticationStateProvider>();
		services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<JwtAuthenticationStateProvider>());
		// Each policy passes its own rank and every rank above it.
		services.AddAuthorizationCore(options =>
		{
			foreach (var role in new[] { UserRole.Privilaged, UserRole.Admin, UserRole.Root })
			{
				var roles = Enum.GetValues<UserRole>().Where(other => other >= role).Select(other => other.ToString());
				options.AddPolicy($"{role}Policy", policy => policy.RequireClaim("role", roles));
			}
		});
		services.AddTransient<JwtTokenMessageHandler>();
		// Failed replies stay ApiResponses for GalaretkaService to map, and a failure to send is
		// thrown to it as it was, not wrapped.
		var refitSettings = new RefitSettings
		{
			ExceptionFactory = _ => ValueTask.FromResult<Exception?>(null),
			TransportExceptionFactory = (_, exception, _) => exception
		};
		services.AddRefitGeneratedClient<IGalaretkaApi>(refitSettings)
			.ConfigureHttpClient((provider, client) => client.BaseAddress = new Uri(provider.GetRequiredService<IConfiguration>().GetValue<string>("GalaretkaManagerApiUri")!))
			.AddHttpMessageHandler<JwtTokenMessageHandler>();
		services.AddScoped<GalaretkaService>();
	}
}
