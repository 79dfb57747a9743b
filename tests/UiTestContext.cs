extern alias Stub;

using System.Text.Json;
using Blazored.LocalStorage;
using Bunit;
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerUI.Authentication;
using GalaretkaManagerUI.Constants;
using GalaretkaManagerUI.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.JSInterop.Infrastructure;

// The UI keeps the token it sends in a static, so tests that sign in must not overlap.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalaretkaManagerUI.Tests;

/// <summary>
/// A bUnit context joined by the UI's own registration: its Refit client reaches the stand-in API
/// server hosted in memory, or PrimaryHandler when a test sets one before its first call, and the
/// browser's local storage keeps what the UI puts there.
/// </summary>
public abstract class UiTestContext : BunitContext
{
	protected const string ApiUri = "http://localhost:5100/";

	protected readonly WebApplicationFactory<Stub::Program> Api = new();

	protected HttpMessageHandler? PrimaryHandler;

	protected UiTestContext()
	{
		DefaultWaitTimeout = TimeSpan.FromSeconds(10);
		Token.AuthToken = string.Empty;
		JSInterop.Mode = JSRuntimeMode.Loose;
		var items = new Dictionary<string, string?>();
		JSInterop.AddInvocationHandler(new LocalStorage<string?>("getItem", arguments => items.GetValueOrDefault((string)arguments[0]!)));
		JSInterop.AddInvocationHandler(new LocalStorage<IJSVoidResult>("setItem", arguments => { items[(string)arguments[0]!] = (string?)arguments[1]; return null!; }));
		JSInterop.AddInvocationHandler(new LocalStorage<IJSVoidResult>("removeItem", arguments => { items.Remove((string)arguments[0]!); return null!; }));
		// The UI's registration brings the real authorization in place of bUnit's placeholder.
		Services.RemoveAll<IAuthorizationService>();
		Services.AddSingleton<IConfiguration>(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["GalaretkaManagerApiUri"] = ApiUri }).Build());
		Program.AddGalaretkaManagerUI(Services);
		Services.ConfigureAll<HttpClientFactoryOptions>(options => options.HttpMessageHandlerBuilderActions.Add(handlers => handlers.PrimaryHandler = PrimaryHandler ?? Api.Server.CreateHandler()));
	}

	protected GalaretkaService Service => Services.GetRequiredService<GalaretkaService>();

	protected ILocalStorageService Storage => Services.GetRequiredService<ILocalStorageService>();

	protected NavigationManager Navigation => Services.GetRequiredService<NavigationManager>();

	protected IRenderedComponent<CascadingAuthenticationState> RenderWithAuthenticationState<TComponent>() where TComponent : IComponent =>
		Render<CascadingAuthenticationState>(parameters => parameters.AddChildContent<TComponent>());

	protected static long UnixTimeIn(TimeSpan span) => DateTimeOffset.UtcNow.Add(span).ToUnixTimeSeconds();

	/// <summary>
	/// An unsigned token with this payload: the UI reads a token's payload without checking it.
	/// </summary>
	protected static string Jwt(object payload) =>
		"e30." + Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(payload)).TrimEnd('=').Replace('+', '-').Replace('/', '_') + ".signature";

	/// <summary>
	/// Stores the token where Login does and has the UI read it, as a reload would.
	/// </summary>
	protected async Task<AuthenticationState> StoreToken(string token)
	{
		await Storage.SetItemAsync(Token.AuthTokenKey, token);
		return await Services.GetRequiredService<JwtAuthenticationStateProvider>().GetAuthenticationStateAsync();
	}

	/// <summary>
	/// Signs in at the stand-in, as its seeded Root user unless another is named.
	/// </summary>
	protected async Task SignIn(string userName = "root", string password = "root")
	{
		var response = await Service.GetToken(new UserTokenRequest { UserName = userName, Password = password });
		await StoreToken(response.Token!);
	}

	protected override void Dispose(bool disposing)
	{
		Api.Dispose();
		base.Dispose(disposing);
	}

	/// <summary>
	/// Answers one localStorage function of the browser.
	/// </summary>
	private sealed class LocalStorage<TResult>(string function, Func<IReadOnlyList<object?>, TResult> answer)
		: JSRuntimeInvocationHandlerBase<TResult>(invocation => invocation.Identifier == "localStorage." + function, false)
	{
		protected override Task<TResult> HandleAsync(JSRuntimeInvocation invocation)
		{
			_ = base.HandleAsync(invocation);
			return Task.FromResult(answer(invocation.Arguments));
		}
	}
}

/// <summary>
/// Answers every request in place of the network.
/// </summary>
public sealed class ReplyHandler(Func<HttpResponseMessage> reply) : HttpMessageHandler
{
	protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken) => Task.FromResult(reply());
}
