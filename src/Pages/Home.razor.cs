using GalaretkaManagerUI.Components;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalaretkaManagerUI.Pages;

/// <summary>
/// The page HomeRedirect sends a signed-in user to; the kill card shows only to PrivilagedPolicy.
/// </summary>
[Authorize]
[Microsoft.AspNetCore.Components.Route("/")]
public class Home : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "col-md-6 offset-md-3 mt-5");
		builder.OpenComponent<KillZomboid>(2);
		builder.CloseComponent();
		builder.CloseElement();
	}
}
