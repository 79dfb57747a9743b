/*
 * Process-wide static holder for the current JWT, its expiry and its storage key, shared by the
 * authentication classes.
 */
namespace GalaretkaManagerUI.Constants
{
    public static class Token
    {
        public static string AuthToken { get; set; } = string.Empty;

        public static DateTime AuthTokenExpiry { get; set; }

        public static string AuthTokenKey => nameof(AuthToken);
    }
}
