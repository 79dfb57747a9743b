using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalaretkaManagerUI.Components;

/// <summary>
/// Links to the pages above each page's body.
/// </summary>
public class MainLayout : LayoutComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.AddMarkupContent(0, "<nav><a href=\"\">Home</a> | <a href=\"users\">Users</a> | <a href=\"logout\">Logout</a></nav>\n");
		builder.AddContent(1, Body);
	}
}
