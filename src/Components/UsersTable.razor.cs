using Microsoft.AspNetCore.Authorization;
using GalaretkaManagerShared.V1_0.ResponseModels;
using GalaretkaManagerUI.Services;
using Microsoft.AspNetCore.Components;
using GalaretkaManagerShared.V1_0.Models;

namespace GalaretkaManagerUI.Components
{
	public partial class UsersTable : ComponentBase
	{
		[Inject] GalaretkaService GalaretkaService { get; set; }

		DeleteUserResponse deleteUserResponse = new DeleteUserResponse();
		GetUsersResponse getUsersResponse = new GetUsersResponse();

		bool loadingDeleteUser = false;
		bool loadingUsers = false;

		/// <summary>
		/// The user list is loaded once, when the component first initializes.
		/// </summary>
		protected override async Task OnInitializedAsync()
		{
			await RefreshUsers();
		}

		async Task HandleValidSubmitDeleteUser(UserDto user)
		{
			// A null row is ignored, and the service is never called.
			if (user == null) return;

			var request = new DeleteUserRequest()
			{
				UserName = user.Name
			};

			loadingDeleteUser = true;
			deleteUserResponse = await GalaretkaService.DeleteUser(request);
			loadingDeleteUser = false;
			// The list is reloaded after every delete attempt, successful or not, so the table
			// matches the server.
			await RefreshUsers();
		}


		async Task RefreshUsers()
		{
			// The service reports failures inside the response rather than throwing, so this flag
			// is cleared after each fetch.
			loadingUsers = true;
			getUsersResponse = await GalaretkaService.GetUsers();
			loadingUsers = false;
		}


	}
}
