/*
 * Turns a JWT held in browser local storage into Blazor's authentication state by decoding the
 * token's payload into claims. GetAuthenticationStateAsync is where the token and its expiry are
 * loaded into the static Token holder, which JwtTokenMessageHandler reads for outgoing requests. A
 * token with no usable exp claim, or one that has expired, is removed from storage. The Notify
 * methods make the framework call GetAuthenticationStateAsync again.
 */
using Blazored.LocalStorage;
using GalaretkaManagerUI.Constants;
using Microsoft.AspNetCore.Components.Authorization;
using System.Security.Claims;
using System.Text.Json;

namespace GalaretkaManagerUI.Authentication
{
    public class JwtAuthenticationStateProvider : AuthenticationStateProvider
    {
        private readonly ILocalStorageService localStorage;

        /// <summary>
        /// An identity with no authentication type reports IsAuthenticated as false, so this one
        /// shared instance serves every signed-out result.
        /// </summary>
        private static readonly AuthenticationState NotAuthenticatedState =
            new(new ClaimsPrincipal(new ClaimsIdentity()));
        public JwtAuthenticationStateProvider(ILocalStorageService localStorage)
        {
            this.localStorage = localStorage;
        }

        /// <summary>
        /// Call this after the token has been saved to local storage, because the new state is read
        /// back from there.
        /// </summary>
        public void NotifyUserAuthentication()
        {
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        }

        public async Task NotifyUserLogout()
        {
            Token.AuthToken = string.Empty;
            Token.AuthTokenExpiry = default;
            await localStorage.RemoveItemAsync(Token.AuthTokenKey);
            NotifyAuthenticationStateChanged(GetAuthenticationStateAsync());
        }

        public override async Task<AuthenticationState> GetAuthenticationStateAsync()
        {
            Token.AuthToken = await localStorage.GetItemAsync<string>(Token.AuthTokenKey);

            if (string.IsNullOrWhiteSpace(Token.AuthToken))
            {
                return NotAuthenticatedState;
            }

            IList<Claim> claims = DeserializeClaims(Token.AuthToken);

            var exp = claims.FirstOrDefault(claim => claim.Type == "exp");

            // exp arrives as a JsonElement whose text is the raw number, such as "1700000000". A
            // missing or non-integer value drops the token.
            if (exp is null || !long.TryParse(exp.Value, out var expValue))
            {
                await localStorage.RemoveItemAsync(Token.AuthTokenKey);
                return NotAuthenticatedState;
            }

            var expiry = DateTimeOffset.FromUnixTimeSeconds(expValue).UtcDateTime;
            Token.AuthTokenExpiry = expiry;
            if (DateTime.UtcNow >= expiry)
            {
                await localStorage.RemoveItemAsync(Token.AuthTokenKey);
                return NotAuthenticatedState;
            }

            return new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity(claims, "jwtAuthType")));
        }

        private static IList<Claim> DeserializeClaims(string jwt)
        {
            var claims = new List<Claim>();
            // The payload is the second dot-separated segment, so a string with no dot throws
            // here.
            var payload = jwt.Split('.')[1];

            var jsonBytes = ParseBase64WithoutPadding(payload);

            var keyValuePairs = JsonSerializer.Deserialize<Dictionary<string, object>>(jsonBytes);

            if (keyValuePairs is null)
            {
                return claims;
            }

            claims.AddRange(keyValuePairs.Select(kvp => new Claim(kvp.Key, kvp.Value?.ToString() ?? string.Empty)));

            return claims;
        }

        private static byte[] ParseBase64WithoutPadding(string base64)
        {
            base64 = base64.Replace('-', '+').Replace('_', '/');
            // JWT segments use unpadded base64url. A 6-character segment gets "==" to reach 8, and
            // a length divisible by 4 gets nothing. A length of 1 mod 4 is never valid, so
            // FromBase64String throws.
            switch (base64.Length % 4)
            {
                case 2:
                    base64 += "==";
                    break;
                case 3:
                    base64 += "=";
                    break;
            }
            return Convert.FromBase64String(base64);
        }

    }
}
