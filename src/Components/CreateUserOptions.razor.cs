/*
 * Emits the option elements for the role dropdown in the create-user form, limited by the viewer's
 * policies. Normal is always offered. Privilaged appears only to users meeting AdminPolicy, and
 * Admin only to users meeting RootPolicy.
 */
using GalaretkaManagerShared.Enums;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;

namespace GalaretkaManagerUI.Components;

[Authorize]
public class CreateUserOptions : ComponentBase
{
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "option");
		// The enum value becomes the option's value string, which the enclosing
		// InputSelect<UserRole> converts back to a role when an option is selected.
		builder.AddAttribute(1, "value", UserRole.Normal);
		builder.AddContent(2, "Normal");
		builder.CloseElement();
		builder.AddMarkupContent(3, "\n");
		
		builder.OpenComponent<AuthorizeView>(4);
		builder.AddAttribute(5, "Policy", "AdminPolicy");
		// Each AuthorizeView renders its child only when its policy check passes; otherwise that
		// option is left out.
		builder.AddAttribute(6, "ChildContent", (RenderFragment<AuthenticationState>)(_ => optionBuilder =>
		{
			optionBuilder.OpenElement(7, "option");
			optionBuilder.AddAttribute(8, "value", UserRole.Privilaged);
			optionBuilder.AddContent(9, "Privilaged");
			optionBuilder.CloseElement();
		}));
		builder.CloseComponent();
		builder.AddMarkupContent(10, "\n");
		
		builder.OpenComponent<AuthorizeView>(11);
		builder.AddAttribute(12, "Policy", "RootPolicy");
		builder.AddAttribute(13, "ChildContent", (RenderFragment<AuthenticationState>)(_ => optionBuilder =>
		{
			optionBuilder.OpenElement(14, "option");
			optionBuilder.AddAttribute(15, "value", UserRole.Admin);
			optionBuilder.AddContent(16, "Admin");
			optionBuilder.CloseElement();
		}));
		builder.CloseComponent();
	}
}
