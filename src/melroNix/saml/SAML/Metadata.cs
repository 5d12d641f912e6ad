/*
 * Produces the service provider metadata XML for an app and serves it either as a download or
 * inline. get_sp_metadata resolves the entity ID, assertion consumer URL and logout URL from
 * per-app settings, global configuration or the request's base URL. It then splices them into a
 * fixed EntityDescriptor template. download_metadata and display_metadata both call it and differ
 * only in headers and logging.
 */
using melroNix.saml;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System.Security.Cryptography.X509Certificates;
using System;
using System.Linq;
using System.Threading.Tasks;
using melroNix.saml.SAML;

namespace melroNix.saml.SAML
{
    public class Metadata
    {
        private IConfiguration configuration { get; set; }
        public Metadata(IConfiguration configuration)
        {
            this.configuration = configuration;
        }
        /// <summary>
        /// Returns the metadata as a string and writes nothing to the response itself.
        /// </summary>
        public string get_sp_metadata(HttpContext httpContext, string appid)
        {
            Utils util = new Utils(configuration);
            string configbaseurl = "";
            string separator = "";
            // configbaseurl starts empty, so the base URL is taken from the current request.
            if (string.IsNullOrEmpty(configbaseurl))
            {
                configbaseurl = Utils.baseurl(httpContext);
            }

            if (!configbaseurl.EndsWith("/"))
            {
                separator = "/";
            }
            // The app's own spissuer wins; an empty one falls back to the global setting and then,
            // below, to the base URL.
            string spissuer = saveconfig.GetSpecificIdPConfiguration(appid, "spissuer", configuration);
            spissuer = string.IsNullOrEmpty(spissuer) ? util.getConfig("spissuer") : spissuer;
            string acsurl = util.getConfig("acsurl");

            string spslourl = "";

            if (string.IsNullOrEmpty(spissuer))
            {
                spissuer = configbaseurl;
            }

            if (string.IsNullOrEmpty(acsurl))
            {
                acsurl = configbaseurl + separator + "?ssoaction=acs";
            }

            // The logout URL has no setting of its own, so it is always built from the base URL
            // with ssoaction=logout.
            if (string.IsNullOrEmpty(spslourl))
            {
                spslourl = configbaseurl + separator + "?ssoaction=logout";
            }

            // SP metadata
            string metadata = "<?xml version='1.0'?>\r\n<md:EntityDescriptor xmlns:md='urn:oasis:names:tc:SAML:2.0:metadata' validUntil='" + DateTime.UtcNow.AddYears(1).ToString("s") + "Z' cacheDuration='PT1446808792S' entityID='" + spissuer + "'>" +
                                    "<md:SPSSODescriptor AuthnRequestsSigned='false' WantAssertionsSigned='false' protocolSupportEnumeration='urn:oasis:names:tc:SAML:2.0:protocol'>\r\n    \r\n\t" +
                                    "<md:SingleLogoutService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST' Location='" + spslourl + "'/>" +
                                    "<md:SingleLogoutService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-Redirect' Location='" + spslourl + "'/>" +
                                    "<md:NameIDFormat>urn:oasis:names:tc:SAML:1.1:nameid-format:unspecified</md:NameIDFormat>\r\n    " +
                                    "<md:NameIDFormat>urn:oasis:names:tc:SAML:1.1:nameid-format:emailAddress</md:NameIDFormat>\r\n\t" +
                                    "<md:NameIDFormat>urn:oasis:names:tc:SAML:2.0:nameid-format:persistent</md:NameIDFormat>\r\n\t" +
                                    "<md:NameIDFormat>urn:oasis:names:tc:SAML:2.0:nameid-format:transient</md:NameIDFormat>\r\n    " +
                                    "<md:AssertionConsumerService Binding='urn:oasis:names:tc:SAML:2.0:bindings:HTTP-POST' Location='" + acsurl + "' index='0'/>" +
                             "</md:SPSSODescriptor>\r\n  " +
                          "<md:Organization>\r\n    " +
                                "<md:OrganizationName xml:lang='en-US'>melroNix</md:OrganizationName>\r\n    " +
                                "<md:OrganizationDisplayName xml:lang='en-US'>melroNix</md:OrganizationDisplayName>\r\n    " +
                                "<md:OrganizationURL xml:lang='en-US'>http://vendor.example</md:OrganizationURL>\r\n  " +
                           "</md:Organization>\r\n  " +
                           "<md:ContactPerson contactType='technical'>\r\n    " +
                               "<md:GivenName>melroNix</md:GivenName>\r\n    " +
                               "<md:EmailAddress>info@vendor.example</md:EmailAddress>\r\n  " +
                           "</md:ContactPerson>\r\n  " +
                           "<md:ContactPerson contactType='support'>\r\n    " +
                                "<md:GivenName>melroNix</md:GivenName>\r\n    " +
                                "<md:EmailAddress>info@vendor.example</md:EmailAddress>\r\n  " +
                            "</md:ContactPerson>\r\n" +
                 "</md:EntityDescriptor>";

            // The template declares unsigned requests and assertions, one HTTP-POST assertion
            // consumer at acsurl, logout at spslourl for both POST and Redirect, and four NameID
            // formats; validUntil is one year after the current UTC time.
            return metadata;
        }

        /// <summary>
        /// Sends the metadata as an XML file attachment named sp-metadata.xml and logs its full
        /// text at Admin level; the configuration argument is used only to build that logger.
        /// </summary>
        public async Task download_metadata(HttpContext httpContext, string appid, IConfiguration configuration)
        {
            LogWriter logger = new LogWriter(configuration);
            string metadata = get_sp_metadata(httpContext, appid);
            logger.LogWrite(LogLevel.Admin, "The SPMetadata is :" + metadata);
            string fileName = "sp-metadata.xml";

            httpContext.Response.Headers.Append("content-disposition", "attachment;filename=" + fileName);
            httpContext.Response.ContentType = "application/xml";
            await httpContext.Response.WriteAsync(metadata);
        }

        /// <summary>
        /// Writes the same metadata inline as text/xml, so a browser shows it rather than saving
        /// it.
        /// </summary>
        public async Task display_metadata(HttpContext httpContext, string appid)
        {
            string metadata = get_sp_metadata(httpContext, appid);
            httpContext.Response.ContentType = "text/xml";
            await httpContext.Response.WriteAsync(metadata);
        }

    }
}
