/*
 * Adds the stored JWT as a bearer header to HTTP requests aimed at the configured API. Once the
 * token's expiry has passed, it stops sending them and moves the user to /logout. It relies on
 * Token.AuthTokenExpiry having been set by JwtAuthenticationStateProvider. Left at its default,
 * the expiry makes every API request that carries a token count as expired.
 */
using Microsoft.AspNetCore.Components;
using GalaretkaManagerUI.Constants;
using System.Net;
using System.Net.Http.Headers;

namespace GalaretkaManagerUI.Authentication
{
    public class JwtTokenMessageHandler : DelegatingHandler
    {
        private readonly Uri apiUri;
        private readonly NavigationManager navigationManager;

        public JwtTokenMessageHandler(IConfiguration configuration, NavigationManager navigationManager)
        {
            // Throws at construction if the setting is missing, because Uri rejects null.
            apiUri = new Uri(configuration.GetValue<string>("GalaretkaManagerApiUri"));
            this.navigationManager = navigationManager;
        }

        protected override HttpResponseMessage Send(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync(request, cancellationToken).Result;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var uri = request.RequestUri;

            if (uri is null)
            {
                return new HttpResponseMessage(HttpStatusCode.BadRequest);
            }

            // The header is left off for requests to other hosts, and for API requests while no
            // token is held.
            if (apiUri.IsBaseOf(uri) && !string.IsNullOrWhiteSpace(Token.AuthToken))
            {
                if (DateTime.UtcNow >= Token.AuthTokenExpiry)
                {
                    // The 401 is created locally and the request never reaches the network.
                    navigationManager.NavigateTo("/logout", false, false);
                    return new HttpResponseMessage(HttpStatusCode.Unauthorized);
                }

                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Token.AuthToken);
            }

            return await base.SendAsync(request, cancellationToken);
        }
    }
}
