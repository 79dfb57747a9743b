/*
 * Routes of the API for Refit to build a client from; Program registers that client with the JWT
 * handler and the base address. Each method returns an ApiResponse around its typed body, so the
 * status code and any error content travel with the reply.
 */
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerShared.V1_0.ResponseModels;
using Refit;

namespace GalaretkaManagerUI.Services
{
	/// <summary>
	/// The routes of the Galaretka manager API server, all under api/v1.0/.
	/// </summary>
	public interface IGalaretkaApi
	{
		/// <summary>
		/// The flag goes in the query string, as this call has no body.
		/// </summary>
		[Get("/api/v1.0/server/info")]
		Task<ApiResponse<GetServerInfoResponse>> GetServerInfo([Query] bool useExternalIp);

		[Post("/api/v1.0/zomboid/kill")]
		Task<ApiResponse<KillZomboidResponse>> KillZomboidServer();

		[Post("/api/v1.0/zomboid/start")]
		Task<ApiResponse<StartZomboidResponse>> StartZomboidServer();

		[Post("/api/v1.0/token")]
		Task<ApiResponse<GetTokenResponse>> GetToken([Body] UserTokenRequest userRequest);

		[Post("/api/v1.0/users")]
		Task<ApiResponse<CreateUserResponse>> CreateUser([Body] CreateUserRequest userRequest);

		[Get("/api/v1.0/users")]
		Task<ApiResponse<GetUsersResponse>> GetUsers();

		/// <summary>
		/// The name to delete travels in the request body, not in the path or query.
		/// </summary>
		[Delete("/api/v1.0/users")]
		Task<ApiResponse<DeleteUserResponse>> DeleteUser([Body] DeleteUserRequest userRequest);

		[Post("/api/v1.0/users/register")]
		Task<ApiResponse<RegisterUserResponse>> RegisterUser([Body] RegisterUserRequest userRequest);
	}
}
