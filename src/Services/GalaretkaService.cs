/*
 * Wraps each Refit call to IGalaretkaApi so that callers receive a response object instead of an
 * exception. Each public method awaits one API call and hands the ApiResponse to CreateResponse.
 * That method copies the HTTP status and fills ErrorMessage when the server sent no body. Any
 * exception is logged and converted by CreateExceptionErrorResponse, so callers check
 * IsSuccessStatusCode and ErrorMessage rather than catching.
 */
using GalaretkaManagerShared.V1_0.Models;
using GalaretkaManagerShared.V1_0.ResponseModels;
using Refit;

namespace GalaretkaManagerUI.Services
{
	public class GalaretkaService
	{
		private readonly IGalaretkaApi api;
		private readonly ILogger<GalaretkaService> logger;

		/// <summary>
		/// The body is used when present, and a fresh T otherwise, so the status fields always have
		/// an object to land on.
		/// </summary>
		private static T CreateResponse<T>(ApiResponse<T> apiResponse) where T : BaseResponse, new()
		{
			var response = apiResponse.Content ?? new T();
			response.IsSuccessStatusCode = apiResponse.IsSuccessStatusCode;
			response.StatusCode = apiResponse.StatusCode;
			if (apiResponse.IsSuccessStatusCode) return response;
			// A failed call that still returned a body keeps whatever error the server put in it.
			if (apiResponse.Content is not null) return response;
			// Only failures with no body get a fixed message. For example, a 403 with no content
			// yields "Insufficient permission", and any status other than 401, 403 or 500 yields
			// "Unknown error".
			if (apiResponse.StatusCode == System.Net.HttpStatusCode.Unauthorized)
			{
				response.ErrorMessage = "Unauthorized";
				return response;
			}
			if (apiResponse.StatusCode == System.Net.HttpStatusCode.Forbidden)
			{
				response.ErrorMessage = "Insufficient permission";
				return response;
			}
			if (apiResponse.StatusCode == System.Net.HttpStatusCode.InternalServerError)
			{
				response.ErrorMessage = "Internal error";
				return response;
			}
			response.ErrorMessage = "Unknown error";
			return response;

		}

		public GalaretkaService(IGalaretkaApi api, ILogger<GalaretkaService> logger)
		{
			this.api = api;
			this.logger = logger;
		}

		public async Task<GetServerInfoResponse> GetServerInfo(bool useExternalIp)
		{
			try
			{
				// Refit's ApiResponse carries an error status code instead of throwing, so such a
				// response goes to CreateResponse rather than to the catch block.
				var response = await api.GetServerInfo(useExternalIp);
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<GetServerInfoResponse>(exception);
			}
		}

		public async Task<KillZomboidResponse> KillZomboidServer()
		{
			try
			{
				var response = await api.KillZomboidServer();
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<KillZomboidResponse>(exception);
			}
		}

		public async Task<StartZomboidResponse> StartZomboidServer()
		{
			try
			{
				var response = await api.StartZomboidServer();
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<StartZomboidResponse>(exception);
			}
		}

		public async Task<GetTokenResponse> GetToken(UserTokenRequest userRequest)
		{
			try
			{
				var response = await api.GetToken(userRequest);
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<GetTokenResponse>(exception);
			}
		}

		public async Task<CreateUserResponse> CreateUser(CreateUserRequest userRequest)
		{
			try
			{
				var response = await api.CreateUser(userRequest);
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<CreateUserResponse>(exception);
			}
		}

		public async Task<GetUsersResponse> GetUsers()
		{
			try
			{
				var response = await api.GetUsers();
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<GetUsersResponse>(exception);
			}
		}

		public async Task<DeleteUserResponse> DeleteUser(DeleteUserRequest userRequest)
		{
			try
			{
				var response = await api.DeleteUser(userRequest);
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<DeleteUserResponse>(exception);
			}
		}

		public async Task<RegisterUserResponse> RegisterUser(RegisterUserRequest userRequest)
		{
			try
			{
				var response = await api.RegisterUser(userRequest);
				return CreateResponse(response);
			}
			catch (Exception exception)
			{
				return CreateExceptionErrorResponse<RegisterUserResponse>(exception);
			}
		}

		private T CreateExceptionErrorResponse<T>(Exception exception) where T : BaseResponse, new()
		{
			// Every caught exception is logged before it is converted.
			logger.LogError(exception, "Exception");
			// An HttpRequestException's own message, such as one from a connection failure, is
			// passed on to the caller, and any other exception becomes "Unknown error". StatusCode
			// and IsSuccessStatusCode are not set on either result.
			if (exception is HttpRequestException httpRequestException)
			{
				return new T
				{
					ErrorMessage = httpRequestException.Message
				};
			}
			return new T
			{
				ErrorMessage = "Unknown error"
			};
		}
	}
}
