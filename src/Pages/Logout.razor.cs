/*
 * Visiting /logout, which requires a signed-in user, awaits the authentication state provider's
 * logout notification during initialization and renders nothing of its own.
 */
using GalaretkaManagerUI.Authentication;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace GalaretkaManagerUI.Pages;

[Authorize]
[Microsoft.AspNetCore.Components.Route("/logout")]
public class Logout : ComponentBase
{
	[Inject]
	private JwtAuthenticationStateProvider AuthStateProvider { get; set; } = default!;
	
	protected override async Task OnInitializedAsync()
	{
		await AuthStateProvider.NotifyUserLogout();
	}
}
