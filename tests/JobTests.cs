using Bunit;
using GalaretkaManagerShared.Enums;
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerUI.Components;
using GalaretkaManagerUI.Constants;
using GalaretkaManagerUI.Pages;

namespace GalaretkaManagerUI.Tests;

/// <summary>
/// Each job of the UI, run against the stand-in API server.
/// </summary>
public class JobTests : UiTestContext
{
	/// <summary>
	/// Waiting for the login page and its password field comes before typing, as the inputs don't
	/// exist until then; the first input takes the name, the second the password.
	/// </summary>
	private async Task<IRenderedComponent<App>> OpenLoginForm(string userName, string password)
	{
		var app = Render<App>();
		app.WaitForAssertion(() => Assert.Equal("http://localhost/login", Navigation.Uri));
		app.WaitForElement("input[type=password]");
		await app.FindAll("input")[0].ChangeAsync(userName);
		await app.FindAll("input")[1].ChangeAsync(password);
		return app;
	}

	[Fact]
	public async Task SignInStoresTheTokenAndGoesHome()
	{
		var app = await OpenLoginForm("root", "root");

		await app.Find("form").SubmitAsync();

		// The kill card's text shows only once Home renders for a Privilaged or higher user,
		// proving sign-in and redirect together.
		app.WaitForAssertion(() => Assert.Contains("Kill zomboid server", app.Markup));
		Assert.Equal("http://localhost/", Navigation.Uri);
		Assert.NotNull(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
	}

	[Fact]
	public async Task SignInWithWrongPasswordSaysUnauthorized()
	{
		var app = await OpenLoginForm("root", "wrong");

		await app.Find("form").SubmitAsync();

		app.WaitForAssertion(() => Assert.Equal("Unauthorized", app.Find(".alert-danger").TextContent));
	}

	[Fact]
	public async Task SignInWithEmptyFieldsShowsWhatIsMissingAndSendsNothing()
	{
		// Any request sent would throw here and show an alert; no alert but both Required messages
		// means validation stopped the submit.
		PrimaryHandler = new ReplyHandler(() => throw new HttpRequestException("sent"));
		var app = await OpenLoginForm("", "");

		await app.Find("form").SubmitAsync();

		Assert.Equal(2, app.FindAll(".validation-message").Count);
		Assert.Empty(app.FindAll(".alert"));
	}

	[Fact]
	public async Task RegisterCreatesANormalUserWhoCanThenSignIn()
	{
		var app = await OpenLoginForm("newcomer", "secret");
		var register = app.FindAll("button").Single(button => button.TextContent.Contains("Register"));

		await register.ClickAsync();
		// Registering only creates the user, at Normal rank, and stores no token.
		app.WaitForAssertion(() => Assert.Equal("User newcomer created as Normal", app.Find(".alert-info").TextContent));
		Assert.Null(await Storage.GetItemAsync<string>(Token.AuthTokenKey));
		await register.ClickAsync();
		app.WaitForAssertion(() => Assert.Equal("User newcomer already exists", app.Find(".alert-danger").TextContent));
		// Submitting the same fields then signs the new user in.
		await app.Find("form").SubmitAsync();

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
		var table = RenderWithAuthenticationState<UsersTable>();
		table.WaitForAssertion(() => Assert.Contains("root", table.Find("tbody").TextContent));

		await Service.RegisterUser(new RegisterUserRequest { UserName = "latecomer", Password = "secret" });
		// The user was added behind the table's back, so only the refresh button brings it in.
		await table.Find("button.float-end").ClickAsync();

		table.WaitForAssertion(() => Assert.Contains("latecomer", table.Find("tbody").TextContent));
	}

	[Fact]
	public async Task AdminDeletesAUserFromTheTable()
	{
		await SignIn();
		await Service.CreateUser(new CreateUserRequest { UserName = "admin", Password = "secret", Role = UserRole.Admin });
		await Service.RegisterUser(new RegisterUserRequest { UserName = "leaver", Password = "secret" });
		await SignIn("admin", "secret");
		var table = RenderWithAuthenticationState<UsersTable>();
		table.WaitForAssertion(() => Assert.Contains("leaver", table.Find("tbody").TextContent));

		await table.FindAll("tr").Single(row => row.TextContent.Contains("leaver")).QuerySelector("button")!.ClickAsync();

		table.WaitForAssertion(() => Assert.DoesNotContain("leaver", table.Find("tbody").TextContent));
		Assert.Equal("User leaver deleted", table.Find(".alert-info").TextContent);
	}

	[Fact]
	public async Task CreateUserAddsTheUserOrSaysWhyNot()
	{
		await SignIn();
		var page = RenderWithAuthenticationState<Users>();
		page.WaitForElement("select");

		await page.FindAll("input")[0].ChangeAsync("helper");
		await page.FindAll("input")[1].ChangeAsync("secret");
		await page.Find("select").ChangeAsync("Privilaged");
		await page.Find("form").SubmitAsync();
		page.WaitForAssertion(() => Assert.Equal("User helper created as Privilaged", page.Find(".card-body form .alert-info").TextContent));
		// The table lists the new user only after its refresh button is clicked.
		await page.Find("button.float-end").ClickAsync();
		page.WaitForAssertion(() => Assert.Contains("helper", page.Find("tbody").TextContent));

		await page.Find("form").SubmitAsync();
		page.WaitForAssertion(() => Assert.Equal("User helper already exists", page.Find(".card-body form .alert-danger").TextContent));
	}

	[Fact]
	public async Task KillZomboidOnTheHomePageShowsTheAnswer()
	{
		await SignIn();
		var home = RenderWithAuthenticationState<Home>();

		// The game starts out running, so this first kill succeeds.
		await home.WaitForElement("button").ClickAsync();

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
