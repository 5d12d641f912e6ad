using melroNix.saml.CustomerDetails;
using melroNix.saml.LoadViews;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;

namespace melroNix.saml
{
    /// <summary>
    /// Serves the admin pages at ?ssoaction=config and hands every other request on to the host.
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
            string ssoaction = httpContext.Request.Query["ssoaction"];
            if (ssoaction == "config")
            {
                await AdminPages(httpContext);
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
            IFormCollection form = httpContext.Request.HasFormContentType ? await httpContext.Request.ReadFormAsync() : FormCollection.Empty;
            string option = form.ContainsKey("option") ? form["option"] : httpContext.Request.Query["option"];

            if (string.IsNullOrEmpty(utils.getConfig("userid")))
            {
                if (option == "register")
                {
                    logger.LogWrite(LogLevel.Admin, "Registering the admin");
                    if (form["password"] != form["confirmPassword"])
                    {
                        ErrorHandling.PasswordNotMatch(httpContext);
                        return;
                    }
                    if (await customer.Check_Signup(form["email"], form["password"]))
                    {
                        if (string.IsNullOrEmpty(trialLicense.getExpirydate()))
                        {
                            trialLicense.setExpiryDate();
                        }
                        customer.registeration_request();
                        httpContext.Response.Redirect(pageurl + "&firstinstall=true");
                    }
                    return;
                }
                await RenderView(httpContext, "AdminLogin", ViewDataModels.getViewDatafromModel(ViewDataModels.getAdminLoginModel(httpContext, configuration)));
                return;
            }

            if (!(await httpContext.AuthenticateAsync()).Succeeded)
            {
                if (option == "login")
                {
                    if (await customer.Validateuser(form["email"], form["password"]))
                    {
                        httpContext.Response.Redirect(pageurl);
                    }
                    return;
                }
                await RenderView(httpContext, "AdminLogin", ViewDataModels.getViewDatafromModel(ViewDataModels.getAdminLoginModel(httpContext, configuration)));
                return;
            }

            if (option == "logout")
            {
                await httpContext.SignOutAsync("moAdmin");
                httpContext.Response.Redirect(pageurl);
                return;
            }
            await RenderView(httpContext, "AppList", ViewDataModels.GetAppListDataDictionary(baseurl, pageurl, httpContext.Request.Query["firstinstall"], httpContext, trialLicense, configuration));
        }

        private async Task RenderView(HttpContext httpContext, string viewName, Microsoft.AspNetCore.Mvc.ViewFeatures.ViewDataDictionary viewData)
        {
            string error = await ViewMethods.RenderViewAsync(httpContext, configuration, viewName, viewData, _next);
            if (!string.IsNullOrEmpty(error))
            {
                await httpContext.Response.WriteAsync(error);
            }
        }
    }
}
