using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace GalaretkaManagerUI.Components
{
	public partial class LoginRedirect : ComponentBase
	{
		[Inject] NavigationManager _navigationManager { get; set; }
		/// <summary>
		/// Redirects as soon as the component initializes, without a full page reload and without
		/// replacing the current history entry.
		/// </summary>
		protected override void OnInitialized() => _navigationManager.NavigateTo("/login", false, false);
	}
}
