/*
 * Reply bodies for the API's calls, each derived from BaseResponse, so success and failure alike
 * carry the same status flag, status code and error, warning and plain message fields. Only the
 * token and user list replies add a field of their own.
 */
using System.Net;
using GalaretkaManagerShared.V1_0.Models;

namespace GalaretkaManagerShared.V1_0.ResponseModels
{
    public class BaseResponse
    {
        public bool IsSuccessStatusCode { get; set; }

        public HttpStatusCode? StatusCode { get; set; }

        public string? ErrorMessage { get; set; }

        public string? WarningMessage { get; set; }

        public string? Message { get; set; }
    }

    public class GetTokenResponse : BaseResponse
    {
        public string? Token { get; set; }
    }

    public class GetUsersResponse : BaseResponse
    {
        public List<UserDto> Users { get; set; } = new();
    }

    public class GetServerInfoResponse : BaseResponse { }

    public class KillZomboidResponse : BaseResponse { }

    public class StartZomboidResponse : BaseResponse { }

    public class CreateUserResponse : BaseResponse { }

    public class DeleteUserResponse : BaseResponse { }

    public class RegisterUserResponse : BaseResponse { }
}
