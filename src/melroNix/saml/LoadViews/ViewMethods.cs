/*
 * Renders a named Razor view outside the MVC action pipeline and writes the HTML straight to the
 * HTTP response. It takes the view engine from the request's services and builds a bare action
 * context to look the view up. It then renders into an in-memory writer and copies the result to
 * the response. Failures never surface as exceptions: the method returns an error string instead,
 * so callers must treat any non-empty result as failure.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewEngines;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Threading.Tasks;

namespace melroNix.saml.LoadViews
{
    public class ViewMethods
    {
        /// <summary>
        /// Renders a Razor view straight into the response. Returns an empty string on success, or
        /// an error description when the view is not found or anything throws.
        /// </summary>
        public static async Task<String> RenderViewAsync(HttpContext httpContext,IConfiguration configuration, String viewName, ViewDataDictionary viewData, RequestDelegate _next)
        {
            LogWriter logger = new LogWriter(configuration);
            try
            {
                logger.LogWrite(LogLevel.Admin + LogLevel.ViewRendering, "Loading View Engine");
                IRazorViewEngine viewEngine = httpContext.RequestServices.GetRequiredService<IRazorViewEngine>();
                logger.LogWrite(LogLevel.ViewRendering, "Finding View : " + viewName);



                // The empty RouteData and ActionDescriptor are only there because FindView needs
                // an ActionContext. The false argument is isMainPage; a failed lookup leaves View
                // null instead of throwing.
                ActionContext actionContext = new ActionContext(httpContext, new RouteData() { }, new ActionDescriptor() { });
                ViewEngineResult viewResult = viewEngine.FindView(actionContext, viewName, false);

                // On a failed lookup nothing is written and the response is left untouched.
                if (viewResult.View == null)
                {
                    logger.LogWrite(LogLevel.Admin + LogLevel.ViewRendering, "View Not Found");
                    return "Error Loading View, Message = View Not Found : " + viewName + "\nResolution = Please contact your Adminstrator";
                }

                logger.LogWrite(LogLevel.Admin + LogLevel.ViewRendering, "Rendering The Razor View");
                logger.LogWrite(LogLevel.Admin + LogLevel.ViewRendering, "Clearing Existing Body ");
                // Clear resets status, headers and body. If the response has already started, it
                // throws InvalidOperationException, which the catch below turns into an error
                // string.
                httpContext.Response.Clear();

                // Rendering into a StringWriter buffers the whole page, so a failure during
                // rendering leaves the cleared response without partial HTML.
                ViewContext viewContext = new ViewContext(actionContext, viewResult.View, viewData, new TempDataDictionary(httpContext, httpContext.RequestServices.GetRequiredService<ITempDataProvider>()), new StringWriter(), new HtmlHelperOptions());



                await viewResult.View.RenderAsync(viewContext);
                await httpContext.Response.WriteAsync(viewContext.Writer.ToString());
                return "";
            }
            catch (Exception e)
            {
                // Any exception, from lookup, clearing, rendering or writing, is logged. Its
                // message and stack trace are then returned to the caller as text.
                logger.LogWrite(LogLevel.ViewRendering, "Caught an error loading views" + LogWriter.LogExceptionMessage(e));
                return "Error Loading View, Message = " + e.Message + "\nStackTrace = " + e.StackTrace + "\nResolution = Please contact your Adminstrator";
            }
        }

    }
}
