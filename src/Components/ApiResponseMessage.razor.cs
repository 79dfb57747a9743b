/*
 * Renders up to three Bootstrap alert boxes for an API response: danger for ErrorMessage, warning
 * for WarningMessage and info for Message, in that order. Each box appears only when its text is
 * not null, empty or whitespace, so a response with no messages renders nothing.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

using GalaretkaManagerShared.V1_0.ResponseModels;

namespace GalaretkaManagerUI.Components;

[Authorize]
public class ApiResponseMessage : ComponentBase
{
	/// <summary>
	/// Must be set by the parent, because rendering reads its members without a null check.
	/// </summary>
	[Parameter]
	public BaseResponse Response { get; set; } = default!;
	
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		if (!string.IsNullOrWhiteSpace(Response.ErrorMessage))
		{
			builder.OpenElement(0, "div");
			builder.AddAttribute(1, "class", "alert alert-danger mt-3 mb-0");
			builder.AddAttribute(2, "role", "alert");
			builder.AddContent(3, Response.ErrorMessage);
			builder.CloseElement();
		}
		
		if (!string.IsNullOrWhiteSpace(Response.WarningMessage))
		{
			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "alert alert-warning mt-3 mb-0");
			builder.AddAttribute(6, "role", "alert");
			builder.AddContent(7, Response.WarningMessage);
			builder.CloseElement();
		}
		
		if (!string.IsNullOrWhiteSpace(Response.Message))
		{
			builder.OpenElement(8, "div");
			builder.AddAttribute(9, "class", "alert alert-info mt-3 mb-0");
			builder.AddAttribute(10, "role", "alert");
			builder.AddContent(11, Response.Message);
			builder.CloseElement();
		}
	}
}
