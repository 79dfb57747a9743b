/*
 * On first initialization, navigates client-side to the app's base address without a full page
 * reload.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Authorization;

namespace GalaretkaManagerUI.Components;

[Authorize]
[AllowAnonymous]
public class HomeRedirect : ComponentBase
{
	[Inject]
	private NavigationManager _navigationManager { get; set; } = default!;
	
	protected override void OnInitialized()
	{
		_navigationManager.NavigateTo("", forceLoad: false);
	}
}
