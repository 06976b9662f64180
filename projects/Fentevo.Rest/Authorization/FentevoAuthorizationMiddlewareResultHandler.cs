/*
 * Filters authorization results: the built-in handler runs only when authorization succeeded or
 * the status is still 200; otherwise neither next nor a challenge is invoked.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authorization.Policy;
using Microsoft.AspNetCore.Http;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Fentevo.Rest.Authorization
{
    public class FentevoAuthorizationMiddlewareResultHandler : IAuthorizationMiddlewareResultHandler
    {
        private readonly AuthorizationMiddlewareResultHandler DefaultHandler =
      new AuthorizationMiddlewareResultHandler();

        public async Task HandleAsync(
            RequestDelegate next,
            HttpContext context,
            AuthorizationPolicy policy,
            PolicyAuthorizationResult authorizeResult)
        {
            // A failed check with status 200 still reaches the default handler, which then issues
            // the challenge or forbid response.
            if (authorizeResult.Succeeded || context.Response.StatusCode == StatusCodes.Status200OK)
            {
                Debug.WriteLine("*** ----------- " + context.Request.Path);
                await DefaultHandler.HandleAsync(next, context, policy, authorizeResult);
            }
        }
    }
}
