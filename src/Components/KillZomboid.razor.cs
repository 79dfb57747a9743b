using Microsoft.AspNetCore.Authorization;
using GalaretkaManagerShared.V1_0.ResponseModels;
using GalaretkaManagerUI.Services;
using Microsoft.AspNetCore.Components;

namespace GalaretkaManagerUI.Components
{
	public partial class KillZomboid : ComponentBase
	{
		[Inject] private GalaretkaService GalaretkaService { get; set; }

		private KillZomboidResponse killZomboid = new KillZomboidResponse
		{
			Message = ""
		};

		/// <summary>
		/// Set around the call so the markup can show progress. The service returns an error
		/// response instead of throwing, so the flag is reset afterwards.
		/// </summary>
		private bool loadingKillZomboid = false;

		private async Task OnKillZomboidButtonClick()
		{
			loadingKillZomboid = true;
			killZomboid = await GalaretkaService.KillZomboidServer();
			loadingKillZomboid = false;
		}
	}
}
