using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace melroNix.saml
{
    /// <summary>
    /// This is to extend the service collection for the middleware.
    /// </summary>
    public static class melroNixCollectionExtensions
    {
        /// <summary>
        /// This will set the controller with views in the service collection. Authentication scheme will be used if
        /// both Admin and SSO is intialized.
        /// </summary>
        /// <param name="services"></param>
        public static void AddmelroNixServices(this IServiceCollection services, Assembly assembly)
        {
            services.AddControllersWithViews();
            services.AddAuthentication(options =>
            {
                // Every default points at the policy scheme, so each request is routed to one of
                // the two cookie schemes by the selector below.
                options.DefaultAuthenticateScheme = "SSO_OR_Admin";
                options.DefaultScheme = "SSO_OR_Admin";
                options.DefaultChallengeScheme = "SSO_OR_Admin";
            }).AddCookie("moAdmin", options =>
            {
            }).AddCookie("Cookies", options =>
            {
            }).AddPolicyScheme("SSO_OR_Admin", "SSO_OR_Admin", options =>
            {
                // The "Cookies" scheme is chosen only when a cookie whose name contains
                // ".AspNetCore.Cookies" is present and the query does not carry ssoaction=config;
                // every other request, including one with no cookies at all, falls back to
                // "moAdmin".
                options.ForwardDefaultSelector = context =>
                {
                    foreach (KeyValuePair<string, string> ck in context.Request.Cookies)
                    {
                        // A request carrying ssoaction=config is always sent to the "moAdmin"
                        // scheme, even when a user session cookie exists.
                        if (ck.Key.Contains(".AspNetCore.Cookies") && context.Request.Query["ssoaction"] != "config")
                        {
                            return "Cookies";
                        }
                    }
                    return "moAdmin";
                };
            });
        }
    }
}
