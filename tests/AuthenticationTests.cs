/*
 * Checks, through the UI's own registration, how a stored token signs the user in or out, where
 * the bearer is sent, how GalaretkaService turns failed statuses and exceptions into an
 * ErrorMessage, and which ranks the create user form offers. Most tests use crafted unsigned
 * tokens or a ReplyHandler in place of the network.
 */
using System.Net;
using System.Text;
using Bunit;
using GalaretkaManagerUI.Authentication;
using GalaretkaManagerUI.Components;
using GalaretkaManagerUI.Constants;
using Microsoft.Extensions.DependencyInjection;

namespace GalaretkaManagerUI.Tests;

/// <summary>
/// The token's life in the UI, the policies on its role, and how GalaretkaService reports failures.
/// </summary>
public class AuthenticationTests : UiTestContext
{
	[Fact]
	public async Task StoredValidTokenSignsInWithItsRole()
	{
		// The token is unsigned and never reaches a server, so role and exp in its payload alone
		// decide the state.
		var state = await StoreToken(Jwt(new { role = "Admin", exp = UnixTimeIn(TimeSpan.FromHours(1)) }));

		Assert.True(state.User.Identity!.IsAuthenticated);
		Assert.Equal("Admin", state.User.FindFirst("role")!.Value);
	}

	[Fact]
	public async Task ExpiredTokenOrOneWithoutNumericExpIsRemovedAndSignsOut()
	{
		// Two bad exp values: one minute past, and a string where seconds are expected; each pass
		// stores its own token and expects it removed.
		foreach (var exp in new object[] { UnixTimeIn(TimeSpan.FromMinutes(-1)), "tomorrow" })
		{
			var state = await StoreToken(Jwt(new { role = "Admin", exp }));

			Assert.False(state.User.Identity!.IsAuthenticated);
			Assert.Null(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
		}
	}

	[Fact]
	public async Task BearerGoesOnlyToRequestsUnderTheApiAddress()
	{
		await SignIn();
		var handler = Services.GetRequiredService<JwtTokenMessageHandler>();
		handler.InnerHandler = Api.Server.CreateHandler();
		using var invoker = new HttpMessageInvoker(handler);
		using var toApi = new HttpRequestMessage(HttpMethod.Get, ApiUri + "api/v1.0/users");
		using var elsewhere = new HttpRequestMessage(HttpMethod.Get, "http://localhost:5200/api/v1.0/users");

		Assert.Equal(HttpStatusCode.OK, (await invoker.SendAsync(toApi, default)).StatusCode);
		Assert.Equal(HttpStatusCode.Unauthorized, (await invoker.SendAsync(elsewhere, default)).StatusCode);
		Assert.Null(elsewhere.Headers.Authorization);
	}

	[Fact]
	public async Task ExpiredTokenIsNeverSent()
	{
		// A request reaching this handler would fail as "reached the network", so "Unauthorized"
		// plus the trip to logout means the expired token stopped the call before sending.
		PrimaryHandler = new ReplyHandler(() => throw new HttpRequestException("reached the network"));
		await StoreToken(Jwt(new { role = "Root", exp = UnixTimeIn(TimeSpan.FromMinutes(-1)) }));

		var response = await Service.GetUsers();

		Assert.Equal("Unauthorized", response.ErrorMessage);
		Assert.Equal("http://localhost/logout", Navigation.Uri);
	}

	/// <summary>
	/// Only a JSON body with errorMessage keeps the server's text, as 400 gives "Name taken"; plain
	/// bodies get a message by status, and 404 falls to "Unknown error".
	/// </summary>
	[Theory]
	[InlineData(401, null, "Unauthorized")]
	[InlineData(403, null, "Insufficient permission")]
	[InlineData(500, null, "Internal error")]
	[InlineData(404, null, "Unknown error")]
	[InlineData(400, "{\"errorMessage\":\"Name taken\"}", "Name taken")]
	public async Task FailedCallKeepsTheServersMessageOrGetsOneForItsStatus(int status, string? json, string message)
	{
		PrimaryHandler = new ReplyHandler(() => new HttpResponseMessage((HttpStatusCode)status)
		{
			Content = new StringContent(json ?? string.Empty, Encoding.UTF8, json is null ? "text/plain" : "application/json")
		});

		var response = await Service.GetUsers();

		Assert.False(response.IsSuccessStatusCode);
		Assert.Equal((HttpStatusCode)status, response.StatusCode);
		Assert.Equal(message, response.ErrorMessage);
	}

	[Theory]
	[InlineData(true, "Connection refused")]
	[InlineData(false, "Unknown error")]
	public async Task ExceptionBecomesErrorMessage(bool httpRequestException, string message)
	{
		PrimaryHandler = new ReplyHandler(() => throw (httpRequestException ? new HttpRequestException("Connection refused") : new InvalidOperationException("Broken")));

		Assert.Equal(message, (await Service.KillZomboidServer()).ErrorMessage);
	}

	[Theory]
	[InlineData("Privilaged", "Normal")]
	[InlineData("Admin", "Normal Privilaged")]
	[InlineData("Root", "Normal Privilaged Admin")]
	public async Task CreateUserOptionsOfferTheRolesTheSignerMayGrant(string role, string offered)
	{
		await StoreToken(Jwt(new { role, exp = UnixTimeIn(TimeSpan.FromHours(1)) }));

		var options = RenderWithAuthenticationState<CreateUserOptions>();

		options.WaitForAssertion(() => Assert.Equal(offered, string.Join(" ", options.FindAll("option").Select(option => option.TextContent))));
	}
}
