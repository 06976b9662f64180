/*
 * Authenticates a request from its session cookie: the value is looked up through SessionManager,
 * and a session found there is stored in the request's Items and wrapped in a principal with no
 * claims; otherwise authentication fails.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Reports;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System.Security.Claims;
using System.Text.Encodings.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest.Authentication
{
    internal class FentevoAuthenticationScheme
    {
        public static readonly string SchemeName = "FentevoAuthentication";
    }

    internal class FentevoAuthenticationSchemeOptions : AuthenticationSchemeOptions
    {
    }

    internal class FentevoAuthenticationSchemeHandler : AuthenticationHandler<FentevoAuthenticationSchemeOptions>
    {
        public FentevoAuthenticationSchemeHandler(
            IOptionsMonitor<FentevoAuthenticationSchemeOptions> options,
            ILoggerFactory logger,
            UrlEncoder encoder)
            : base(options, logger, encoder)
        {
        }

        protected override async Task<AuthenticateResult> HandleAuthenticateAsync()
        {
            // An absent cookie gives null, which is still passed to the lookup.
            var sessionId = Request.Cookies["CodeksSessionId"];

            var fentevoSession = SessionManager.GetSessionObject(sessionId);

            if (fentevoSession != null)
            {
                // Kept under this key so later code in the same request can reach the session
                // without another lookup.
                Context.Items.Add("FentevoSession", fentevoSession);

                // A non-null authentication type makes IsAuthenticated true even though no claims
                // are added.
                var identity = new ClaimsIdentity(FentevoAuthenticationScheme.SchemeName);
                ClaimsPrincipal principal = new ClaimsPrincipal(identity);
                var ticket = new AuthenticationTicket(principal, this.Scheme.Name);

                return AuthenticateResult.Success(ticket);
            }

            return AuthenticateResult.Fail("Authentication failed");
        }
    }
}
