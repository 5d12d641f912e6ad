/*
 * Builds a SAML 2.0 AuthnRequest for a configured identity provider and sends the browser there.
 * LoginRequest is the entry point: it checks the trial license, loads the app's IdP settings,
 * settles the RelayState, and then picks the redirect or POST binding. Both senders call
 * CreateAuthRequest for the XML and differ only in encoding and transport. The redirect sender
 * deflates and base64-encodes the XML into a script-driven URL, while the POST sender
 * base64-encodes it into an auto-submitting form. Every outcome is written straight to the
 * HttpContext response held by the instance.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Http;
using melroNix.saml.Utility;
using Microsoft.Extensions.Configuration;
using System.Threading.Tasks;
using System.Xml;

namespace melroNix.saml.SAML
{
    public class AuthRequest
    {
        private IConfiguration configuration { get; set; }
        private HttpContext httpContext { get; set; }
        /// <summary>
        /// Static, so it is shared by all instances; each constructor replaces it with a logger
        /// built from that instance's configuration.
        /// </summary>
        private static LogWriter logger;
        public AuthRequest(IConfiguration configuration, HttpContext httpContext)
        {
            this.configuration = configuration;
            this.httpContext = httpContext;
            logger = new LogWriter(configuration);
        }

        /// <summary>
        /// Writes the whole response itself and returns nothing to the caller; when no app
        /// configuration is found for appid it returns without writing anything.
        /// </summary>
        public async Task LoginRequest(string appid, string relaystate)
        {

            TrialLicense license = new TrialLicense(configuration);
            if (license.isTrialLicenseExpired())
            {
                logger.LogWrite(LogLevel.Admin, "The trial license has expired.");
                // The test-configuration flow shows an inline HTML error page instead of
                // redirecting, since "testconfig" is not a URL to return to.
                if (relaystate == "testconfig")
                {
                    string content = "<html>\r\n                                    <head>\r\n                                    <title>Login Failure </title>\r\n                                    <meta charset = 'utf-8'>\r\n                                    <meta name = 'viewport' content = 'width=device-width, initial-scale=1'>\r\n                                    <link rel = 'stylesheet' href = 'https://maxcdn.bootstrapcdn.com/bootstrap/3.4.1/css/bootstrap.min.css'>\r\n                                    <script src = 'https://ajax.googleapis.com/ajax/libs/jquery/3.5.1/jquery.min.js' ></script>\r\n                                    <script src = 'https://maxcdn.bootstrapcdn.com/bootstrap/3.4.1/js/bootstrap.min.js'></script>\r\n                                    </head>\r\n                                    <body>\r\n                                    <div class='container'>  \r\n                                    <div class='alert alert-danger' style='width:50%;text-align:center;margin:25%;'>\r\n                                    Your trial has been expired. Please <a href='https://plugins.vendor.example/asp-dot-net-saml-2-0-single-sign-sso-connector#plans' target='_blank'><b>upgrade</b></a> to continue using the SSO service.\r\n                                    </div>\r\n                                    </div>\r\n                                    </body>\r\n                                    </html>";
                    httpContext.Response.ContentType = "text/html";
                    await httpContext.Response.WriteAsync(content);
                    return;
                }
                httpContext.Response.ContentType = "text/html";
                string separator = "&";
                if (!relaystate.Contains("?"))
                {
                    separator = "?";
                }
                // JavaScriptEncoder escapes quotes and other special characters so the URL cannot
                // end the single-quoted script string early.
                await httpContext.Response.WriteAsync("<script>window.location.replace('" + JavaScriptEncoder.Default.Encode(relaystate + separator + "Error=Login_Failed&Message=Please_contact_your_adminstrator") + "');</script>");
                return;
            }
            Dictionary<string, string> appconfig = saveconfig.getAppConfig(appid, httpContext, configuration);
            if (appconfig == null)
            {
                return;
            }

            logger.LogWrite(LogLevel.SAMLLoginRequest, " Generating SAML Request");
            Utils util = new Utils(configuration);

            // A RelayState in the query string overrides the one passed in; if both are empty the
            // configured base_url becomes the return target.
            if (!string.IsNullOrEmpty(httpContext.Request.Query["RelayState"]))
            {
                relaystate = httpContext.Request.Query["RelayState"];
                logger.LogWrite(LogLevel.SAMLLoginRequest, "The RelayState in SAML Request is : " + relaystate);
            }
            if (string.IsNullOrEmpty(relaystate))
            {
                relaystate = util.getConfig("base_url");               
            }
           
            // Any non-empty http-redirect value selects the HTTP-Redirect binding; an empty value
            // falls through to HTTP-POST.
            if (!string.IsNullOrEmpty(appconfig["http-redirect"]))
            {
                logger.LogWrite(LogLevel.SAMLLoginRequest, "Creating  HTTP-Redirect  request");
                await sendhttpredirectrequest(relaystate, appconfig);
            }
            else
            {
                logger.LogWrite(LogLevel.SAMLLoginRequest, "Creating HTTP-POST request");
                await sendHttpPostRequest(relaystate, appconfig);

            }
        }

        /// <summary>
        /// Sends the request with the HTTP-Redirect binding by writing a script that replaces the
        /// browser location with the SSO URL carrying SAMLRequest and RelayState as query
        /// parameters.
        /// </summary>
        public async Task sendhttpredirectrequest(string relaystate, Dictionary<string, string> appconfig)
        {
            string samlRequest = CreateAuthRequest(appconfig);

            logger.LogWrite(LogLevel.SAMLLoginRequest, "SAML Request" + samlRequest);
            string ssourl = "";
            if (appconfig.ContainsKey("ssourl"))
            {
                ssourl = appconfig["ssourl"];
            }
        
            logger.LogWrite(LogLevel.SAMLLoginRequest, "SSO Url: " + ssourl);
            // A missing or empty SSO URL is reported through ErrorHandling.IdpConfigError and no
            // request is sent.
            if (string.IsNullOrEmpty(ssourl))
            {
                await ErrorHandling.IdpConfigError(httpContext);
                return;
            }
            string separator = ssourl.Contains("?") ? "&" : "?";
            // The redirect binding carries raw-DEFLATE-compressed, base64 XML; both parameters are
            // then URL-encoded because base64 may contain '+', '/' and '='.
            samlRequest = deflate_base64_encode(samlRequest);
            string param = "SAMLRequest=" + WebUtility.UrlEncode(samlRequest) + "&RelayState=" + WebUtility.UrlEncode(relaystate);

            param = ssourl + separator + param;

            logger.LogWrite(LogLevel.SAMLLoginRequest, "Redirecting to request: " + param);
            await httpContext.Response.WriteAsync("<script>window.location.replace('" + JavaScriptEncoder.Default.Encode(param) + "');</script>");
        }
        /// <summary>
        /// Returns the unsigned AuthnRequest XML with no XML declaration. spissuer must exist in
        /// appconfig or the indexer throws, acsurl comes from global configuration, and a missing
        /// ssourl gives an empty Destination.
        /// </summary>
        public string CreateAuthRequest(Dictionary<string, string> appconfig)
        {
            Utils util = new Utils(configuration);
            string spissuer = appconfig["spissuer"];
            string acsurl = util.getConfig("acsurl");
            string ssourl = "";

            if (appconfig.ContainsKey("ssourl"))
            {
                ssourl = appconfig["ssourl"];
            }
            logger.LogWrite(LogLevel.SAMLLoginRequest, "SP Issuer: " + spissuer);
            logger.LogWrite(LogLevel.SAMLLoginRequest, "ACS Url: " + acsurl);
            logger.LogWrite(LogLevel.SAMLLoginRequest, "SSO Url: " + ssourl);
            // The leading underscore keeps the ID a valid XML ID, since a GUID can start with a
            // digit; a fresh GUID gives each request its own ID.
            string requestID = "_" + Guid.NewGuid().ToString();
            // The "s" format gives yyyy-MM-ddTHH:mm:ss with no zone, so "Z" is appended to mark
            // the value as UTC.
            string issueInstant = DateTime.UtcNow.ToString("s") + "Z";

            using (StringWriter stringWriter = new StringWriter())
            {
                XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                xmlWriterSettings.OmitXmlDeclaration = true;
                using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                {
                    xmlWriter.WriteStartElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
                    xmlWriter.WriteAttributeString("ID", requestID);
                    xmlWriter.WriteAttributeString("Version", "2.0");
                    xmlWriter.WriteAttributeString("IssueInstant", issueInstant);
                    // Asks the IdP to send its response by HTTP-POST to the ACS URL, whichever
                    // binding carried this request.
                    xmlWriter.WriteAttributeString("ProtocolBinding", "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");
                    xmlWriter.WriteAttributeString("AssertionConsumerServiceURL", acsurl);
                    xmlWriter.WriteAttributeString("Destination", ssourl);
                    xmlWriter.WriteStartElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
                    xmlWriter.WriteString(spissuer);
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
                    xmlWriter.WriteAttributeString("AllowCreate", "true");
                    // The unspecified NameID format with AllowCreate lets the IdP choose the
                    // identifier and create one for a user it has not seen.
                    xmlWriter.WriteAttributeString("Format", "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();
                }
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Sends the request with the HTTP-POST binding: a page whose form submits itself on load,
        /// posting SAMLRequest and RelayState to the SSO URL.
        /// </summary>
        public async Task sendHttpPostRequest(string relayState, Dictionary<string, string> appconfig)
        {
            string samlRequest = CreateAuthRequest(appconfig);

            string ssourl = "";
            if (appconfig.ContainsKey("ssourl"))
            {
                ssourl = appconfig["ssourl"];
            }
            // Unlike the redirect path, a missing SSO URL is reported here as plain text in the
            // response.
            if (string.IsNullOrEmpty(ssourl))
            {
                await httpContext.Response.WriteAsync("IdP configuration found empty...Please contact with your administrator.");
                return;
            }
            // The POST binding uses plain base64 of the UTF-8 XML, without deflate.
            string post_request_in64 = post_base64_encode(samlRequest);

            StringBuilder sb = new StringBuilder();
            sb.Append("<html>");
            sb.Append("<body onload='document.forms[\"form\"].submit()'>");
            // Each value is HTML-encoded so quotes in the URL, request or RelayState cannot close
            // the single-quoted attributes.
            sb.AppendFormat("<form name='form' action='{0}' method='post'>", WebUtility.HtmlEncode(ssourl));
            sb.AppendFormat("<input type='hidden' name='SAMLRequest' value='{0}'>", WebUtility.HtmlEncode(post_request_in64));
            sb.AppendFormat("<input type='hidden' name='RelayState' value='{0}'>", WebUtility.HtmlEncode(relayState));
            sb.Append("</form>");
            sb.Append("</body>");
            sb.Append("</html>");
            logger.LogWrite(LogLevel.SAMLLoginRequest, "Writing request on browser");

            httpContext.Response.ContentType = "text/html";
            await httpContext.Response.WriteAsync(sb.ToString());

        }

        /// <summary>
        /// Compresses the UTF-8 XML with DeflateStream, which writes raw DEFLATE data without a
        /// zlib header, then base64-encodes the compressed bytes.
        /// </summary>
        public static string deflate_base64_encode(string xml)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            using (var output = new MemoryStream())
            {
                // The DeflateStream is disposed before output.ToArray runs, which flushes its
                // final block; reading the buffer earlier would give truncated data.
                using (var deflateStream = new DeflateStream(output, CompressionMode.Compress))
                {
                    deflateStream.Write(bytes, 0, bytes.Length);
                }
                return Convert.ToBase64String(output.ToArray());
            }
        }

        public static string post_base64_encode(string xml)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));
        }

        /// <summary>
        /// Builds the same AuthnRequest as CreateAuthRequest from explicit arguments, with a
        /// hyphen-free GUID in the ID and Destination written before ProtocolBinding; any exception
        /// is logged and an empty string is returned.
        /// </summary>
        private string GenerateSAMLRequest(string ssourl, string acsurl, string spentityid)
        {
            string issueInstant = DateTime.UtcNow.ToString("s") + "Z";
            string requestID = "_" + Guid.NewGuid().ToString().Replace("-", "");

            try
            {
                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlWriterSettings xmlWriterSettings = new XmlWriterSettings();
                    xmlWriterSettings.OmitXmlDeclaration = true;
                    using (XmlWriter xmlWriter = XmlWriter.Create(stringWriter, xmlWriterSettings))
                    {
                        xmlWriter.WriteStartElement("samlp", "AuthnRequest", "urn:oasis:names:tc:SAML:2.0:protocol");
                        xmlWriter.WriteAttributeString("ID", requestID);
                        xmlWriter.WriteAttributeString("Version", "2.0");
                        xmlWriter.WriteAttributeString("IssueInstant", issueInstant);
                        xmlWriter.WriteAttributeString("Destination", ssourl);
                        xmlWriter.WriteAttributeString("ProtocolBinding", "urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST");
                        xmlWriter.WriteAttributeString("AssertionConsumerServiceURL", acsurl);
                        xmlWriter.WriteStartElement("saml", "Issuer", "urn:oasis:names:tc:SAML:2.0:assertion");
                        xmlWriter.WriteString(spentityid);
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteStartElement("samlp", "NameIDPolicy", "urn:oasis:names:tc:SAML:2.0:protocol");
                        xmlWriter.WriteAttributeString("AllowCreate", "true");
                        xmlWriter.WriteAttributeString("Format", "urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified");
                        xmlWriter.WriteEndElement();
                        xmlWriter.WriteEndElement();
                    }
                    return stringWriter.ToString();
                }
            }
            catch (Exception ex)
            {
                logger.LogWrite(LogLevel.SAMLLoginRequest, "Caught an exception while generating SAML Request : " + LogWriter.LogExceptionMessage(ex));
            }
            return "";
        }
    }
}
