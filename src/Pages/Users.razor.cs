/*
 * Serves the /users page, declared for users meeting PrivilagedPolicy. It shows a Users title,
 * then the UsersTable component and, below it, the CreateUser card inside a centered column.
 */
using GalaretkaManagerUI.Components;
using GalaretkaManagerUI.Services;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GalaretkaManagerUI.Pages;

[Authorize]
[Authorize(Policy="PrivilagedPolicy")]
[Microsoft.AspNetCore.Components.Route("/users")]
public class Users : ComponentBase
{
	[Inject]
	private GalaretkaService galaretkaService { get; set; } = default!;
	
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		// PageTitle sets the document title to Users.
		builder.OpenComponent<PageTitle>(0);
		builder.AddAttribute(1, "ChildContent", (RenderFragment)(titleBuilder => titleBuilder.AddContent(2, "Users")));
		builder.CloseComponent();
		builder.AddMarkupContent(3, "\n\n");
		builder.OpenElement(4, "div");
		builder.AddAttribute(5, "class", "col-md-6 offset-md-3 mt-5");
		builder.OpenComponent<UsersTable>(6);
		builder.CloseComponent();
		builder.AddMarkupContent(7, "\n\t<br>\n\t<br>\n\t");
		// CreateUser checks PrivilagedPolicy again through its own AuthorizeView before showing
		// its card.
		builder.OpenComponent<CreateUser>(8);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
