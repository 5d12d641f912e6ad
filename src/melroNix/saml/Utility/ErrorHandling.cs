/*
 * Renders error responses for the SAML sign-on flow and the plugin pages. Most static methods fix
 * an error code, a message and a resolution text and pass them to LoadHtml. LoadHtml sets the
 * content type to text/html and writes one complete HTML page with inline styles, a Back button
 * and, unless enduser is true, a support note and an FAQ button. UserErrorHandler works
 * differently: it writes only a script that sends the browser to a given URL with an ssoerror
 * query parameter added. LoadHtml inserts code, message and resolution as markup, which is why
 * resolution strings can carry <br>, <p> and links, and why the issuer values and exception text
 * are passed through WebUtility.HtmlEncode first.
 */
using Microsoft.AspNetCore.Http;
using System;
using System.Net;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
using melroNix.saml.Utility;

namespace melroNix.saml.Utility
{
    public class ErrorHandling
    {
        /// <summary>
        /// The parameters come in the order actual, then entered, but the page shows the configured
        /// value first and the received one second, so swapping the arguments at a call site would
        /// invert the two labels. Both values are HTML-encoded because they come from settings and
        /// from the SAML response and are joined into markup.
        /// </summary>
        public static Task InvalidIDPIssuer(HttpContext httpContext, String actual, String entered)
        {
            string Errorcode = "INVALID_ISSUER";
            string Errormessage = "Invalid Issuer in the SAML response";
            // The steps tell the administrator to copy the Received value into the IDP Entity ID
            // setting, which makes the configured and received issuers equal on the next response.
            string resolution = "Please verify IDP Entity ID value is correct." +
                "<br>Configured: " + WebUtility.HtmlEncode(entered) + "<br>Received: " + WebUtility.HtmlEncode(actual) +
                "<h4>Steps to resolve the issue</h3>" +
                "<p>1. Copy above received IDP Entity ID</p>" +
                "<p>2. Replace it in the IDP Entity ID under Identity Provide settings</p>" +
                "<p>3. Save settings</p>";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task AppNotFound(HttpContext httpContext)
        {
            string Errorcode = "Application_Not_Configured";
            string Errormessage = "Application is not configured";
            string resolution = "Please check the application's name in the request is correct";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        /// <summary>
        /// Reports an error by redirecting the browser instead of rendering a page: rs is the URL
        /// to return to, and message becomes the value of the ssoerror query parameter.
        /// </summary>
        public static Task UserErrorHandler(HttpContext httpContext, string message, string rs)
        {
            string divider = rs.Contains("?") ? "&": rs.Contains("/")? "?": "/?";
            rs = rs + divider + "ssoerror=" + message;
            // JavaScriptEncoder escapes quotes and other special characters in rs, so the URL
            // stays inside the single-quoted string literal. location.replace swaps out the
            // current history entry, so the browser's Back button does not return to this
            // response.
            return httpContext.Response.WriteAsync("<script>window.location.replace('" + JavaScriptEncoder.Default.Encode(rs) + "');</script>");
        }
        public static Task ResponseExpired(HttpContext httpContext)
        {
            string Errorcode = "RESPONSE_EXPIRED";
            string Errormessage = "SAML response is expired";
            string resolution = "Please try again";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        /// <summary>
        /// DownloadLogFile and DownloadExFile both HTML-encode the exception text and show it as
        /// the resolution; the two differ only in their message line.
        /// </summary>
        public static Task DownloadLogFile(HttpContext httpContext, string exc)
        {
            string Errorcode = "Error while downloading the file";
            string Errormessage = "Please enable the toggle button to produce the logs";
            string resolution = WebUtility.HtmlEncode(exc);
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task DownloadExFile(HttpContext httpContext, string exc)
        {
            string Errorcode = "Error while downloading the file";
            string Errormessage = "Please copy the example from code block";
            string resolution = WebUtility.HtmlEncode(exc);
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task EncryptedAssertion(HttpContext httpContext)
        {
            string Errorcode = "ENCRYPTED_ASSERTION";
            string Errormessage = "Encrypted assertion found in the SAML response and it is not supported in trial version";
            string resolution = "Encrypted assertion is supported in Enterprise version. To go with encrypted assertion please <a href='https://plugins.vendor.example/asp-dot-net-saml-2-0-single-sign-sso-connector#plans' style='cursor:pointer;color:blue; target='_blank''>upgrade</a> to Enterprise version";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task EmptyAssertion(HttpContext httpContext)
        {
            string Errorcode = "EMPTY_ASSERTION";
            string Errormessage = "No valid assertion found in the SAML response";
            string resolution = "SAML Assertion not found in the received response. Please check if IDP is sending the user claims.";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task MissingKey(HttpContext httpContext, string KeyName)
        {
            string Errorcode = "MISSING_KEY";
            string Errormessage = "Key is missing in the saml.config file";
            string resolution = "Please add " + KeyName + " key in the saml.config file.";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task AppAlreadyConfigured(HttpContext httpContext)
        {
            string Errorcode = "App already configured";
            string Errormessage = "You are not allowed to change the name of the IdP once configured";
            string resolution = "You already have the app configured in the trial module, please use the same appname to access the dahboard";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task AccessDenied(HttpContext httpContext)
        {
            string Errormessage = "Configuration file is not accessible";
            string Errorcode = "ACCESS_DENIED";
            string resolution = "Please give permission to modify the saml.config file as follows:" +
                "<br>saml.config properties >> Security >> Edit IIS_IUSRS  >> give full control to IIS_IUSRS.";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task IdpConfigError(HttpContext httpContext)
        {
            string Errorcode = "MISSING_IDP_CONFIG";
            string Errormessage = "Your IDP configuration is missing";
            string resolution = "Please contact your Identity provider for IDP metadata";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task WrongCredentials(HttpContext httpContext)
        {
            string Errorcode = "WRONG_CREDENTIALS";
            string Errormessage = "Username or password is incorrect";
            string resolution = "Please try again with correct username and password";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        /// <summary>
        /// MissingAppID and DisableSSO are the two methods here that pass enduser as true. Their
        /// pages therefore show only the code, the message, any resolution and the Back button,
        /// without the support note or the FAQ button.
        /// </summary>
        public static Task MissingAppID(HttpContext httpContext)
        {
            string Errorcode = "SSO_Error";
            string Errormessage = "Logout Link is Broken.";
            string resolution = "Contact your Administrator.";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, true);
        }
        public static Task PasswordNotMatch(HttpContext httpContext)
        {
            string Errorcode = "PASSWORD_NOT_MATCH";
            string Errormessage = "Password and confirm password do not match";
            string resolution = "Please try again";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task IdpCertError(HttpContext httpContext)
        {
            string Errormessage = "Certificate Configured is not X509 cert";
            string Errorcode = "Wrong_Certificate";
            string resolution = "Please upload the correct X509 Certificate received from your Identity Provider";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }
        public static Task DisableSSO(HttpContext httpContext)
        {
            string Errormessage = "Please contact your admin";
            string Errorcode = "SSO Disabled";
            // An empty resolution makes LoadHtml skip the Resolution paragraph entirely, so this
            // page shows only the code and the message.
            string resolution = "";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, true);
        }
        public static Task appIdNotConfigured(HttpContext httpContext)
        {
            string Errormessage = "Please configure the application before initiating login/logout";
            string Errorcode = "Not App configured";
            string resolution = "In the plugin dashboard, click on the select Identity Provider button to start configuring the application";
            return LoadHtml(httpContext, Errorcode, Errormessage, resolution, false);
        }

        /// <summary>
        /// Builds the page by string concatenation in document order: the head with styles and
        /// script, the code and message, then the optional resolution, note and FAQ parts, then the
        /// closing tags. resolution defaults to empty and enduser to false, so a call with only
        /// context, code and message gives the full admin page without a Resolution line.
        /// </summary>
        public static Task LoadHtml(HttpContext httpContext, string code, string message, string resolution = "", Boolean enduser = false)
        {
            // The external boxicons stylesheet supplies the bx classes used by the icon in the FAQ
            // button, and .mobuttons lays the buttons out in a two-column grid.
            string styles = @"
<link href='https://unpkg.com/boxicons@2.1.1/css/boxicons.min.css' rel='stylesheet'>
<style>
    .block {
        font-family: Calibri;
        padding: 0 3%;
    }
    .headblock {
        color: #a94442;
        background-color: #f2dede;
        padding: 15px;
        margin-bottom: 20px;
        text-align: center;
        border: 1px solid #E6B3B2;
        font-size: 18pt;
    }
    .errorblock {
        color: #a94442;
        font-size: 14pt;
        margin-bottom: 20px;
    }
    .mobutton {
        width: 70px;
        height: 40px;
        font-size: 17px;
        background: #0085ba;
        border-color: #0073AA;
        color: white;
        border-radius: 5px;
        cursor: pointer;
    }
    .faqbutton {
    text-decoration: none;
    width: fit-content;
    background: #9e9c9c3b;
    border-color: #0073AA;
    color: #0085ba;
    }
    .mobuttons {
        display: grid;
        width: fit-content;
        grid-template-columns: auto auto;
        grid-gap: 15px;
    }
</style>";
            string baseurl = Utils.baseurl(httpContext);

            string backHandler = @"
<script>
    function GoTo(){
        opener.location.href='"+baseurl+"?ssoaction=config&tab=plans'; window.close();"+
    @"}
</script>";

            // The inner div opened after the ERROR header stays open until the closing block below
            // ends it, so the optional paragraphs appended in between land inside it, under the
            // code and the message.
            String response = @"
<!DOCTYPE html>
<html lang='en'>
    <head>
        <meta charset='UTF - 8'><meta http-equiv='X - UA - Compatible' content='IE = edge'>
        <meta name='viewport' content='width = device - width, initial - scale = 1.0'>
        <title></title>
        " + styles + @"
        "+backHandler+ @"
    </head>
    <body>
        <div class='block'>
            <div class='headblock'>ERROR</div>
            <div>
                <p>
                    <strong class='errorblock'>Error Code: </strong><b>" + code + @"</b>
                </p>
                <p>
                    <strong class='errorblock'>Error Message: </strong><b>" + message + @"</b>
                </p>";
            // This is skipped for a null or empty resolution, such as the empty string that
            // DisableSSO passes.
            if (!string.IsNullOrEmpty(resolution))
                response += @"<p>
                    <strong class='errorblock'>Resolution: </strong><b>" + resolution + @"</b>
                </p>";
            // Only pages with enduser false get the note pointing to the support form and the FAQ
            // section.
            if (!enduser)
                response += @"
                <p>
                    <strong class='errorblock'>Note: </strong>If the above resolution step does not work for you, feel free to reach out to us via plugin support form or mail us at <a href='mailto:support@vendor.example'>support@vendor.example</a>, our support team will reach out to you. In the meantime, you can checkout our FAQ section following below link, where we have addressed some of the common queries we have received from our customers along with their resolution steps.
                </p>";

            // Closes the inner div and opens the button grid. The Back button calls history.back,
            // so it returns to whichever page the browser came from.
            response += @"
            </div>
            <br><br><br>
            <div class='mobuttons'>
                <input class='mobutton' type='submit' value='Back' onclick='history.back()'>";
            // With enduser true this button is left out, and the Back button alone fills the first
            // grid column.
            if (!enduser)
                response += @"
                <button onclick=""window.open('https://faq.vendor.example/kb/asp-net/')"" target='_blank' class='mobutton faqbutton' >FAQ&nbsp;<i class='bx bx-link-external'></i></button>";
            // Closes the grid, the block div and the document. This must stay the last append,
            // since anything added after it would fall outside </html>.
            response += @"
            </div>
        </div>
    </body>
</html>";
            httpContext.Response.ContentType = "text/html";
            // ContentType must be set before the write, because headers cannot change once the
            // body has begun.
            return httpContext.Response.WriteAsync(response);
        }
    }
}
