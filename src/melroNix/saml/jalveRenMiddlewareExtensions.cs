using Microsoft.AspNetCore.Builder;

namespace melroNix.saml
{
    /// <summary>
    /// This is to extend the middleware pipeline.
    /// </summary>
    public static class jalveRenMiddlewareExtensions
    {
        /// <summary>
        /// This will set the middleware class to be called in the pipeline.
        /// </summary>
        /// <param name="builder"></param>
        public static IApplicationBuilder UsejalveRenMiddleware(this IApplicationBuilder builder)
        {
            // The middleware runs at the point in the pipeline where this is called, so its order
            // relative to authentication depends on the caller.
            return builder.UseMiddleware<jalveRenMiddleware>();
        }
    }
}
