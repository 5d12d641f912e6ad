/*
 * Intercepts requests by their ssoaction query value. config runs the admin pages, metadata and
 * login hand off to Metadata and AuthRequest, and anything else goes on to the next middleware.
 * The admin pages read an option from the form or the query and are gated on two states. While no
 * admin is stored, only registration and the login view can be reached; once one exists, every
 * action except login needs an authenticated session. _next is also passed down to the view
 * renderer and the IdP save.
 */
using melroNix.saml.CustomerDetails;
using melroNix.saml.LoadViews;
using melroNix.saml.SAML;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace melroNix.saml
{
    /// <summary>
    /// Serves the admin pages at ?ssoaction=config, the SP metadata at ?ssoaction=metadata and starts
    /// SSO at ?ssoaction=login; every other request goes on to the host.
    /// </summary>
    public class jalveRenMiddleware
    {
        private readonly RequestDelegate _next;
        private readonly IConfiguration configuration;

        public jalveRenMiddleware(RequestDelegate next, IConfiguration configuration)
        {
            _next = next;
            this.configuration = configuration;
        }

        public async Task InvokeAsync(HttpContext httpContext)
        {
            // The match is exact and case-sensitive; a missing parameter gives null and a repeated
            // one joins with commas, so both fall through to _next.
            string ssoaction = httpContext.Request.Query["ssoaction"];
            if (ssoaction == "config")
            {
                await AdminPages(httpContext);
                return;
            }
            if (ssoaction == "metadata")
            {
                await new Metadata(configuration).display_metadata(httpContext, httpContext.Request.Query["appid"]);
                return;
            }
            if (ssoaction == "login")
            {
                string relaystate = httpContext.Request.Query["RelayState"];
                await new AuthRequest(configuration, httpContext).LoginRequest(httpContext.Request.Query["appid"], string.IsNullOrEmpty(relaystate) ? Utils.baseurl(httpContext) : relaystate);
                return;
            }
            await _next(httpContext);
        }

        private async Task AdminPages(HttpContext httpContext)
        {
            LogWriter logger = new LogWriter(configuration);
            Utils utils = new Utils(configuration);
            Customer customer = new Customer(httpContext, configuration);
            TrialLicense trialLicense = new TrialLicense(configuration);
            string baseurl = Utils.baseurl(httpContext);
            string pageurl = baseurl + "?ssoaction=config";
            // ReadFormAsync is only called for form content types; a GET gets the empty collection
            // and takes option from the query.
            IFormCollection form = httpContext.Request.HasFormContentType ? await httpContext.Request.ReadFormAsync() : FormCollection.Empty;
            // A form option wins over one in the query string.
            string option = form.ContainsKey("option") ? form["option"] : httpContext.Request.Query["option"];
            // Everything except option is handed to the save handlers; a multi-valued field
            // becomes one comma-joined string.
            Dictionary<string, string> fields = form.Where(field => field.Key != "option").ToDictionary(field => field.Key, field => field.Value.ToString());

            // With no admin yet the login view shows the registration form.
            bool adminExists = !string.IsNullOrEmpty(utils.getConfig("userid"));
            // Short-circuits: with no admin stored the session is never checked, so any cookie
            // sent is ignored.
            if (!adminExists || !(await httpContext.AuthenticateAsync()).Succeeded)
            {
                if (!adminExists && option == "register")
                {
                    logger.LogWrite(LogLevel.Admin, "Registering the admin");
                    // Checked before Check_Signup, so a mismatch stores nothing.
                    if (form["password"] != form["confirmPassword"])
                    {
                        await ErrorHandling.PasswordNotMatch(httpContext);
                        return;
                    }
                    if (await customer.Check_Signup(form["email"], form["password"]))
                    {
                        // Only the first registration sets the expiry, so registering again after
                        // userid is lost keeps the old trial.
                        if (string.IsNullOrEmpty(trialLicense.getExpirydate()))
                        {
                            trialLicense.setExpiryDate();
                        }
                        customer.registeration_request();
                        httpContext.Response.Redirect(pageurl + "&firstinstall=true");
                    }
                    // When Check_Signup fails, nothing more is written here.
                    return;
                }
                // Login is only honoured once an admin exists; a failed Validateuser also writes
                // nothing more here.
                if (adminExists && option == "login")
                {
                    if (await customer.Validateuser(form["email"], form["password"]))
                    {
                        httpContext.Response.Redirect(pageurl);
                    }
                    return;
                }
                // Every other unauthenticated request lands on the login or registration view,
                // whatever its option.
                await RenderView(httpContext, "AdminLogin", ViewDataModels.getViewDatafromModel(ViewDataModels.getAdminLoginModel(httpContext, configuration)));
                return;
            }

            if (option == "logout")
            {
                // Signs out of moAdmin only; cookies of other schemes are left alone.
                await httpContext.SignOutAsync("moAdmin");
                httpContext.Response.Redirect(pageurl);
                return;
            }
            if (option == "saveidpconfig")
            {
                await saveconfig.saveorupdateAppConfiguration(fields, pageurl, httpContext, configuration, _next);
                return;
            }
            if (option == "savespconfig")
            {
                await saveconfig.savespconfig(fields, pageurl, httpContext, configuration);
                return;
            }
            if (option == "downloadmetadata")
            {
                await new Metadata(configuration).download_metadata(httpContext, httpContext.Request.Query["appid"], configuration);
                return;
            }
            if (option == "support" || option == "delayedregistration")
            {
                if (option == "support")
                {
                    customer.submit_support_request(form["email"], form["name"], form["query"]);
                }
                else
                {
                    await customer.DelayedRegistration(form["email"], form["password"]);
                }
                // Customer writes its own answer where a call fails; else the dashboard comes back.
                if (!httpContext.Response.HasStarted)
                {
                    httpContext.Response.Redirect(pageurl);
                }
                return;
            }
            // An authenticated request with no matching option, including a stray login or
            // register, shows the dashboard; firstinstall passes through from the registration
            // redirect.
            await RenderView(httpContext, "AppList", ViewDataModels.GetAppListDataDictionary(baseurl, pageurl, httpContext.Request.Query["firstinstall"], httpContext, trialLicense, configuration));
        }

        private async Task RenderView(HttpContext httpContext, string viewName, ViewDataDictionary viewData)
        {
            // A non-empty string is an error message, and it is written to the response as is.
            string error = await ViewMethods.RenderViewAsync(httpContext, configuration, viewName, viewData, _next);
            if (!string.IsNullOrEmpty(error))
            {
                await httpContext.Response.WriteAsync(error);
            }
        }
    }
}
