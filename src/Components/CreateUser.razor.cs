/*
 * Shows a create-user card, only to users meeting PrivilagedPolicy, with a form for user name,
 * password and role. The inputs write straight into one CreateUserRequest that lives as long as
 * the component. DataAnnotationsValidator checks it, and a valid submit sends it through
 * GalaretkaService. The returned response goes to ApiResponseMessage below the button, and a flag
 * shows a spinner on the button while the call is pending.
 */
using System.Linq.Expressions;

using GalaretkaManagerUI.Services;
using GalaretkaManagerShared.Enums;
using GalaretkaManagerShared.V1_0.ResponseModels;
using GalaretkaManagerShared.V1_0.Models;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalaretkaManagerUI.Components;

[Authorize]
public class CreateUser : ComponentBase
{
	[Inject]
	private GalaretkaService GalaretkaService { get; set; } = default!; 
	
	/// <summary>
	/// Bound to the form as its model; because the same instance is reused, the typed values stay
	/// in the fields after a submit.
	/// </summary>
	private CreateUserRequest createUserRequest = new CreateUserRequest();
	
	/// <summary>
	/// Starts empty so that ApiResponseMessage gets a non-null response with no messages to show
	/// before the first submit.
	/// </summary>
	private CreateUserResponse createUserResponse = new CreateUserResponse();
	
	/// <summary>
	/// True only while the create call is awaited; BuildCreateUserForm reads it to add the spinner.
	/// </summary>
	bool loadingCreateUser;
	
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenComponent<AuthorizeView>(0);
		builder.AddAttribute(1, "Policy", "PrivilagedPolicy");
		// The authentication state argument is ignored, so the card renders the same for every
		// user who passes the policy.
		builder.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => BuildCreateUserCard));
		builder.CloseComponent();
	}
	
	private void BuildCreateUserCard(RenderTreeBuilder builder)
	{
		builder.OpenElement(3, "div");
		builder.AddAttribute(4, "class", "card");
		builder.AddMarkupContent(5, "<h4 class=\"card-header\">Create user</h4>\n\t\t");
		builder.OpenElement(6, "div");
		builder.AddAttribute(7, "class", "card-body");
		builder.OpenComponent<EditForm>(8);
		builder.AddAttribute(9, "Model", createUserRequest);
		// Fires only after DataAnnotationsValidator finds the model valid; invalid input shows
		// ValidationMessage text instead.
		builder.AddAttribute(10, "OnValidSubmit", EventCallback.Factory.Create<EditContext>(this, HandleValidSubmitCreateUser));
		builder.AddAttribute(11, "ChildContent", (RenderFragment<EditContext>)(_ => BuildCreateUserForm));
		builder.CloseComponent();
		builder.CloseElement();
		builder.CloseElement();
	}
	
	private void BuildCreateUserForm(RenderTreeBuilder builder)
	{
		builder.OpenComponent<DataAnnotationsValidator>(12);
		builder.CloseComponent();
		builder.AddMarkupContent(13, "\n\t\t\t\t");
		
		builder.OpenElement(14, "div");
		builder.AddAttribute(15, "class", "form-group");
		builder.AddMarkupContent(16, "<label>Username</label>\n\t\t\t\t\t");
		builder.OpenComponent<InputText>(17);
		builder.AddAttribute(18, "class", "form-control");
		builder.AddAttribute(19, "Value", createUserRequest.UserName);
		// Each input pairs Value, ValueChanged and ValueExpression. The expression tells the edit
		// context which field to validate and mark as modified, and the callback writes the typed
		// text back into the request.
		builder.AddAttribute(20, "ValueChanged", EventCallback.Factory.Create<string>(this, value => createUserRequest.UserName = value));
		builder.AddAttribute(21, "ValueExpression", (Expression<Func<string>>)(() => createUserRequest.UserName));
		builder.CloseComponent();
		builder.AddMarkupContent(22, "\n\t\t\t\t\t");
		builder.OpenComponent<ValidationMessage<string>>(23);
		builder.AddAttribute(24, "For", (Expression<Func<string>>)(() => createUserRequest.UserName));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(25, "\n\t\t\t\t<br>\n\t\t\t\t");
		
		builder.OpenElement(26, "div");
		builder.AddAttribute(27, "class", "form-group");
		builder.AddMarkupContent(28, "<label>Password</label>\n\t\t\t\t\t");
		builder.OpenComponent<InputText>(29);
		builder.AddAttribute(30, "type", "password");
		builder.AddAttribute(31, "class", "form-control");
		builder.AddAttribute(32, "Value", createUserRequest.Password);
		builder.AddAttribute(33, "ValueChanged", EventCallback.Factory.Create<string>(this, value => createUserRequest.Password = value));
		builder.AddAttribute(34, "ValueExpression", (Expression<Func<string>>)(() => createUserRequest.Password));
		builder.CloseComponent();
		builder.AddMarkupContent(35, "\n\t\t\t\t\t");
		builder.OpenComponent<ValidationMessage<string>>(36);
		builder.AddAttribute(37, "For", (Expression<Func<string>>)(() => createUserRequest.Password));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(38, "\n\t\t\t\t<br>\n\t\t\t\t");
		
		builder.OpenElement(39, "div");
		builder.AddAttribute(40, "class", "form-group");
		builder.AddMarkupContent(41, "<label>Role</label>\n\t\t\t\t\t");
		builder.OpenComponent<InputSelect<UserRole>>(42);
		builder.AddAttribute(43, "class", "form-control");
		builder.AddAttribute(44, "Value", createUserRequest.Role);
		builder.AddAttribute(45, "ValueChanged", EventCallback.Factory.Create<UserRole>(this, value => createUserRequest.Role = value));
		builder.AddAttribute(46, "ValueExpression", (Expression<Func<UserRole>>)(() => createUserRequest.Role));
		// The options come from CreateUserOptions, which wraps each higher role in its own
		// AuthorizeView.
		builder.AddAttribute(47, "ChildContent", (RenderFragment)(optionsBuilder =>
		{
			optionsBuilder.OpenComponent<CreateUserOptions>(48);
			optionsBuilder.CloseComponent();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(49, "\n\t\t\t\t\t");
		builder.OpenComponent<ValidationMessage<UserRole>>(50);
		builder.AddAttribute(51, "For", (Expression<Func<UserRole>>)(() => createUserRequest.Role));
		builder.CloseComponent();
		builder.CloseElement();
		builder.AddMarkupContent(52, "\n\t\t\t\t<br>\n\t\t\t\t");
		
		builder.OpenElement(53, "button");
		builder.AddAttribute(54, "class", "btn btn-outline-primary btn-sm");
		// Blazor re-renders when the async submit handler first yields and again when it finishes,
		// so the spinner shows during the await and disappears afterward.
		if (loadingCreateUser)
		{
			builder.AddMarkupContent(55, "<span class=\"spinner-border spinner-border-sm mr-1\"></span>");
		}
		builder.AddMarkupContent(56, "\t\t\t\t\tRegister\n\t\t\t\t");
		builder.CloseElement();
		builder.AddMarkupContent(57, "\n\t\t\t\t");
		
		builder.OpenComponent<ApiResponseMessage>(58);
		// Each submit replaces the response field, and the next render passes the new object on.
		builder.AddAttribute(59, "Response", createUserResponse);
		builder.CloseComponent();
	}
	
	private async Task HandleValidSubmitCreateUser()
	{
		// Clears earlier messages first, so the render that happens while the call is awaited
		// shows no stale alert.
		createUserResponse = new CreateUserResponse();
		
		loadingCreateUser = true;
		
		// The service's response replaces the empty one and is rendered by ApiResponseMessage once
		// the handler completes.
		createUserResponse = await GalaretkaService.CreateUser(createUserRequest);
		
		loadingCreateUser = false;
	}
}
