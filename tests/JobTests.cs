using Bunit;
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerUI.Components;
using GalaretkaManagerUI.Constants;
using GalaretkaManagerUI.Pages;
using Microsoft.AspNetCore.Components.Authorization;

namespace GalaretkaManagerUI.Tests;

/// <summary>
/// Each job of the UI, run against the stand-in API server.
/// </summary>
public class JobTests : UiTestContext
{
	private IRenderedComponent<App> OpenLoginForm(string userName, string password)
	{
		var app = Render<App>();
		app.WaitForAssertion(() => Assert.Equal("http://localhost/login", Navigation.Uri));
		app.WaitForElement("input[type=password]");
		app.FindAll("input")[0].Change(userName);
		app.FindAll("input")[1].Change(password);
		return app;
	}

	private IRenderedComponent<CascadingAuthenticationState> RenderSignedIn<TComponent>() where TComponent : Microsoft.AspNetCore.Components.IComponent =>
		Render<CascadingAuthenticationState>(parameters => parameters.AddChildContent<TComponent>());

	[Fact]
	public async Task SignInStoresTheTokenAndGoesHome()
	{
		var app = OpenLoginForm("root", "root");

		app.Find("form").Submit();

		app.WaitForAssertion(() => Assert.Contains("Kill zomboid server", app.Markup));
		Assert.Equal("http://localhost/", Navigation.Uri);
		Assert.NotNull(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
	}

	[Fact]
	public void SignInWithWrongPasswordSaysUnauthorized()
	{
		var app = OpenLoginForm("root", "wrong");

		app.Find("form").Submit();

		app.WaitForAssertion(() => Assert.Equal("Unauthorized", app.Find(".alert-danger").TextContent));
	}

	[Fact]
	public void SignInWithEmptyFieldsShowsWhatIsMissingAndSendsNothing()
	{
		PrimaryHandler = new ReplyHandler(() => throw new HttpRequestException("sent"));
		var app = OpenLoginForm("", "");

		app.Find("form").Submit();

		Assert.Equal(2, app.FindAll(".validation-message").Count);
		Assert.Empty(app.FindAll(".alert"));
	}

	[Fact]
	public async Task RegisterCreatesANormalUserWhoCanThenSignIn()
	{
		var app = OpenLoginForm("newcomer", "secret");
		var register = app.FindAll("button").Single(button => button.TextContent.Contains("Register"));

		register.Click();
		app.WaitForAssertion(() => Assert.Equal("User newcomer created as Normal", app.Find(".alert-info").TextContent));
		Assert.Null(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
		register.Click();
		app.WaitForAssertion(() => Assert.Equal("User newcomer already exists", app.Find(".alert-danger").TextContent));
		app.Find("form").Submit();

		app.WaitForAssertion(() => Assert.Equal("http://localhost/", Navigation.Uri));
	}

	[Fact]
	public async Task SignOutRemovesTheToken()
	{
		await SignIn();
		var app = Render<App>();

		Navigation.NavigateTo("/logout");

		app.WaitForAssertion(() => Assert.Equal("http://localhost/login", Navigation.Uri));
		Assert.Null(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
	}

	[Fact]
	public async Task UsersTableListsTheUsersAndRefreshReloadsThem()
	{
		await SignIn();
		var table = RenderSignedIn<UsersTable>();
		table.WaitForAssertion(() => Assert.Contains("root", table.Find("tbody").TextContent));

		await Service.RegisterUser(new RegisterUserRequest { UserName = "latecomer", Password = "secret" });
		table.Find("button.float-end").Click();

		table.WaitForAssertion(() => Assert.Contains("latecomer", table.Find("tbody").TextContent));
	}

	[Fact]
	public async Task AdminDeletesAUserFromTheTable()
	{
		await SignIn();
		await Service.CreateUser(new CreateUserRequest { UserName = "admin", Password = "secret", Role = GalaretkaManagerShared.Enums.UserRole.Admin });
		await Service.RegisterUser(new RegisterUserRequest { UserName = "leaver", Password = "secret" });
		await SignIn("admin", "secret");
		var table = RenderSignedIn<UsersTable>();
		table.WaitForAssertion(() => Assert.Contains("leaver", table.Find("tbody").TextContent));

		table.FindAll("tr").Single(row => row.TextContent.Contains("leaver")).QuerySelector("button")!.Click();

		table.WaitForAssertion(() => Assert.DoesNotContain("leaver", table.Find("tbody").TextContent));
		Assert.Equal("User leaver deleted", table.Find(".alert-info").TextContent);
	}

	[Fact]
	public async Task CreateUserAddsTheUserOrSaysWhyNot()
	{
		await SignIn();
		var page = RenderSignedIn<Users>();
		page.WaitForElement("select");

		page.FindAll("input")[0].Change("helper");
		page.FindAll("input")[1].Change("secret");
		page.Find("select").Change("Privilaged");
		page.Find("form").Submit();
		page.WaitForAssertion(() => Assert.Equal("User helper created as Privilaged", page.Find(".card-body form .alert-info").TextContent));
		page.Find("button.float-end").Click();
		page.WaitForAssertion(() => Assert.Contains("helper", page.Find("tbody").TextContent));

		page.Find("form").Submit();
		page.WaitForAssertion(() => Assert.Equal("User helper already exists", page.Find(".card-body form .alert-danger").TextContent));
	}

	[Fact]
	public async Task KillZomboidOnTheHomePageShowsTheAnswer()
	{
		await SignIn();
		var home = RenderSignedIn<Home>();

		home.WaitForElement("button").Click();

		home.WaitForAssertion(() => Assert.Equal("The Zomboid server is killed", home.Find(".alert-info").TextContent));
	}

	[Fact]
	public async Task CallsThatNoPageMakesAreAnsweredByTheStandIn()
	{
		await SignIn();

		Assert.Equal("The Zomboid server is already running", (await Service.StartZomboidServer()).ErrorMessage);
		Assert.Equal("The Zomboid server is reached at 127.0.0.1 and is running", (await Service.GetServerInfo(true)).Message);
		Assert.Equal("User latecomer created as Normal", (await Service.RegisterUser(new RegisterUserRequest { UserName = "latecomer", Password = "secret" })).Message);
	}
}
