/*
 * Serves the /login page: a signed-in user is sent home through HomeRedirect, and anyone else sees
 * a login card. The form binds user name and password into a UserTokenRequest. A valid submit asks
 * GalaretkaService for a token, stores it in browser local storage under Token.AuthTokenKey and
 * notifies the JWT authentication state provider. A second button reuses the same typed
 * credentials to register a new user. Login and registration keep separate responses and loading
 * flags, each shown by its own ApiResponseMessage.
 */
using System.Linq.Expressions;

using GalaretkaManagerUI.Authentication;
using GalaretkaManagerUI.Components;
using GalaretkaManagerUI.Constants;
using GalaretkaManagerUI.Services;
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerShared.V1_0.ResponseModels;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

using Blazored.LocalStorage;

namespace GalaretkaManagerUI.Pages;

[Authorize]
[AllowAnonymous]
[Microsoft.AspNetCore.Components.Route("/login")]
public class Login : ComponentBase
{
	[Inject]
	private GalaretkaService GalaretkaService { get; set; } = default!;
	
	[Inject]
	private ILocalStorageService StorageService { get; set; } = default!;
	
	[Inject]
	private JwtAuthenticationStateProvider AuthStateProvider { get; set; } = default!;
	
	/// <summary>
	/// Model of the login form; the register handler also reads its user name and password.
	/// </summary>
	UserTokenRequest userTokenRequest = new UserTokenRequest();
	/// <summary>
	/// Both response fields start empty, so their ApiResponseMessage components render nothing
	/// until a call returns.
	/// </summary>
	GetTokenResponse getTokenResponse = new GetTokenResponse();
	
	RegisterUserRequest registerUserRequest = new RegisterUserRequest();
	RegisterUserResponse registerUserResponse = new RegisterUserResponse();
	
	private bool loadingLogin;
	private bool loadingRegister;
	
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<AuthorizeView>(0);
		// Once the authentication state reports the user as authorized, this branch replaces the
		// login card and HomeRedirect navigates to the base address.
		builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => authorizedBuilder =>
		{
			authorizedBuilder.OpenComponent<HomeRedirect>(2);
			authorizedBuilder.CloseComponent();
		}));
		builder.AddAttribute(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => BuildLoginCard));
		builder.CloseComponent();
	}
	
	private void BuildLoginCard(RenderTreeBuilder builder)
	{
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "col-md-6 offset-md-3 mt-5");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "card");
		builder.AddMarkupContent(8, "<h4 class=\"card-header\">Login</h4>\n\t\t\t\t");
		builder.OpenElement(9, "div");
		builder.AddAttribute(10, "class", "card-body");
		builder.OpenComponent<EditForm>(11);
		builder.AddAttribute(12, "Model", userTokenRequest);
		// Runs only when DataAnnotationsValidator finds the user name and password valid.
		builder.AddAttribute(13, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleLoginValidSubmit));
		builder.AddAttribute(14, "ChildContent", (RenderFragment<EditContext>)(_ => BuildLoginForm));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
		builder.CloseElement();
	}
	
	private void BuildLoginForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(15);
		builder.CloseComponent();
		builder.AddMarkupContent(16, "\n\t\t\t\t\t\t");
		
		builder.OpenElement(17, "div");
		builder.AddAttribute(18, "class", "form-group");
		builder.AddMarkupContent(19, "<label>Username</label>\n\t\t\t\t\t\t\t");
		builder.OpenComponent<InputText>(20);
		builder.AddAttribute(21, "class", "form-control");
		builder.AddAttribute(22, "Value", userTokenRequest.UserName);
		// The expression lets the edit context track and validate this field, and the callback
		// writes the typed value back into the request.
		builder.AddAttribute(23, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userTokenRequest.UserName = value));
		builder.AddAttribute(24, "ValueExpression", (Expression<Func<string>>)(() => userTokenRequest.UserName));
		builder.CloseComponent();
		builder.AddMarkupContent(25, "\n\t\t\t\t\t\t\t");
		builder.OpenComponent<ValidationMessage<string>>(26);
		builder.AddAttribute(27, "For", (Expression<Func<string>>)(() => userTokenRequest.UserName));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(28, "\n\t\t\t\t\t\t<br>\n\t\t\t\t\t\t");
		
		builder.OpenElement(29, "div");
		builder.AddAttribute(30, "class", "form-group");
		builder.AddMarkupContent(31, "<label>Password</label>\n\t\t\t\t\t\t\t");
		builder.OpenComponent<InputText>(32);
		builder.AddAttribute(33, "type", "password");
		builder.AddAttribute(34, "class", "form-control");
		builder.AddAttribute(35, "Value", userTokenRequest.Password);
		builder.AddAttribute(36, "ValueChanged", EventCallback.Factory.Create<string>(this, value => userTokenRequest.Password = value));
		builder.AddAttribute(37, "ValueExpression", (Expression<Func<string>>)(() => userTokenRequest.Password));
		builder.CloseComponent();
		builder.AddMarkupContent(38, "\n\t\t\t\t\t\t\t");
		builder.OpenComponent<ValidationMessage<string>>(39);
		builder.AddAttribute(40, "For", (Expression<Func<string>>)(() => userTokenRequest.Password));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(41, "\n\t\t\t\t\t\t<br>\n\t\t\t\t\t\t");
		
		builder.OpenElement(42, "button");
		builder.AddAttribute(43, "class", "btn btn-outline-primary btn-sm");
		// Blazor re-renders when the async handler first yields and again when it ends, so the
		// spinner shows only while the token call is pending.
		if (loadingLogin)
		{
			builder.AddMarkupContent(44, "<span class=\"spinner-border spinner-border-sm mr-1\"></span>");
		}
		builder.AddMarkupContent(45, "\t\t\t\t\t\t\tLogin\n\t\t\t\t\t\t");
		builder.CloseElement();
		builder.AddMarkupContent(46, "\n\t\t\t\t\t\t");
		
		// A plain button inside the login form: it registers the typed name and password without
		// submitting the form.
		builder.OpenElement(47, "button");
		builder.AddAttribute(48, "class", "btn btn-outline-primary btn-sm");
		builder.AddAttribute(57, "type", "button");
		// The handler is wrapped as an EventCallback, so the component re-renders around the
		// register call just as it does for the form submit.
		builder.AddAttribute(58, "onclick", EventCallback.Factory.Create(this, HandleRegisterValidSubmit));
		if (loadingRegister)
		{
			builder.AddMarkupContent(49, "<span class=\"spinner-border spinner-border-sm mr-1\"></span>");
		}
		builder.AddMarkupContent(50, "\t\t\t\t\t\t\tRegister\n\t\t\t\t\t\t");
		builder.CloseElement();
		builder.AddMarkupContent(51, "\n\t\t\t\t\t\t");
		
		builder.OpenComponent<ApiResponseMessage>(52);
		// Login and register results are shown separately, so a message from one action stays
		// visible after the other runs.
		builder.AddAttribute(53, "Response", getTokenResponse);
		builder.CloseComponent();
		builder.AddMarkupContent(54, "\n\t\t\t\t\t\t");
		builder.OpenComponent<ApiResponseMessage>(55);
		builder.AddAttribute(56, "Response", registerUserResponse);
		builder.CloseComponent();
	}
	
	private async Task HandleLoginValidSubmit()
	{
		loadingLogin = true;
		
		getTokenResponse = await GalaretkaService.GetToken(userTokenRequest);
		// A non-blank token counts as success, whatever the response's message fields contain.
		if (!string.IsNullOrWhiteSpace(getTokenResponse.Token))
		{
			// Stores the token first and then notifies the provider, so the token is already saved
			// by the time the authentication state changes.
			await StorageService.SetItemAsync(Token.AuthTokenKey, getTokenResponse.Token);
			AuthStateProvider.NotifyUserAuthentication();
		}
		else
		{
			// Makes the failure visible: with no token and no server error text,
			// ApiResponseMessage would otherwise render nothing.
			if (string.IsNullOrWhiteSpace(getTokenResponse.ErrorMessage))
			{
				getTokenResponse.ErrorMessage = "Failed to log in";
			}
		}
		
		loadingLogin = false;
	}
	
	private async Task HandleRegisterValidSubmit()
	{
		loadingRegister = true;
		// Credentials are copied at click time, so registration uses whatever is currently typed
		// in the login fields.
		registerUserRequest.UserName = userTokenRequest.UserName;
		registerUserRequest.Password = userTokenRequest.Password;
		
		// The result replaces the previous registration response; a successful registration does
		// not log the user in here.
		registerUserResponse = await GalaretkaService.RegisterUser(registerUserRequest);
		
		
		loadingRegister = false;
	}
}
