/*
 * Supplies the catalogue of identity providers shown on the plugin configuration page as a
 * two-level dictionary, built by parsing one JSON object literal. The outer key is a short
 * identifier such as "custom-idp". Every inner dictionary has the same four string keys: label,
 * image, setupguide and videoguide. Nothing is cached: getApps parses the literal again on each
 * call, so every caller gets a fresh dictionary it can change without affecting later calls.
 * Adding a provider means adding one more member to the literal and keeping the JSON valid.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace melroNix.saml.Utility
{
    /// <summary>
    /// This class is used to store apps detail for showing supported IDP(s) on Plugin Config Page.
    /// </summary>
    public class Apps
    {
        /// <summary>
        /// This function will return supported IDP(s) detail.
        /// </summary>
        /// <returns>Dictionary of supported IDP(s).</returns>
        public Dictionary<string, Dictionary<string, string>> getApps()
        {
            // Json.NET treats the tabs and \r\n sequences inside the literal as JSON whitespace
            // and ignores them, along with the stray space before one member's colon, so only the
            // quoted keys and values reach the dictionary. Every member except the last ends with
            // a comma. An entry added at the end therefore needs a comma after the previous
            // member, or DeserializeObject throws a JsonReaderException. Image and link values are
            // not unique per key: multi-tenant-app reuses the image and setup link of custom-idp.
            Dictionary<string, Dictionary<string, string>> apps = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>
            (
                "{\r\n" +
                "\t\t\t\t\"azure-ad\":{\"label\":\"Azure AD\", \"image\":\"azure-ad.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-core-saml-single-sign-on-sso-using-azure-ad-as-idp\", \"videoguide\" : \"https://www.youtube.com/watch?v=vCqK0-73gzY\"},\r\n" +
                "\t\t\t\t\"adfs\":{\"label\":\"ADFS\", \"image\":\"adfs.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-core-saml-single-sign-on-sso-using-adfs-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"azure-b2c\":{\"label\":\"Azure B2C\", \"image\":\"azure-b2c.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"okta\":{\"label\":\"Okta\", \"image\":\"okta.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-core-saml-single-sign-on-sso-using-okta-as-idp\", \"videoguide\" : \"https://www.youtube.com/watch?v=0Hea1kKOqzk&list=PL2vweZ-PcNpfCfJQtXZZj4DQnBn50bl0O&index=7\"},\r\n" +
                "\t\t\t\t\"onelogin\":{\"label\":\"OneLogin\", \"image\":\"onelogin.png\", \"setupguide\":\"https://plugins.vendor.example/saml-single-sign-on-sso-for-asp-net-web-applications-using-onelogin-as-idp\", \"videoguide\" : \"https://www.youtube.com/watch?v=KjnjHA829p4&list=PL2vweZ-PcNpfCfJQtXZZj4DQnBn50bl0O&index=7\"},\r\n" +
                "\t\t\t\t\"auth0\":{\"label\":\"Auth0\", \"image\":\"auth0.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-core-saml-single-sign-on-sso-using-auth0-as-idp\", \"videoguide\" : \"https://www.youtube.com/watch?v=Eaar9zRcZ9g\"},\r\n" +
                "\t\t\t\t\"salesforce\":{\"label\":\"Salesforce\", \"image\":\"salesforce.png\", \"setupguide\":\"https://plugins.vendor.example/saml-single-sign-on-sso-for-asp-net-web-applications-using-salesforce-as-idp\", \"videoguide\" : \"https://www.youtube.com/watch?v=e9af72gPH3Q\"},\r\n" +
                "\t\t\t\t\"pingfederate\":{\"label\":\"PingFederate\", \"image\":\"pingfederate.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-core-saml-single-sign-on-sso-using-pingfederate-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"shibboleth1\":{\"label\":\"Shibboleth 1\", \"image\":\"shibboleth1.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-shibboleth-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"classlink\":{\"label\":\"ClassLink\", \"image\":\"classlink.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\t\t\t\t\r\n" +
                "\t\t\t\t\"google-apps\":{\"label\":\"Google Apps\", \"image\":\"google-apps.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-google-apps-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"jboss-keycloak\":{\"label\":\"KeyCloak\", \"image\":\"jboss-keycloak.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"office365\":{\"label\":\"Office365\",\"image\":\"office365.png\",\"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-office-365-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"salesforcecommunity\":{\"label\":\"Salesforce Com.\", \"image\":\"salesforce.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-salesforce-community-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"pingone\":{\"label\":\"PingOne\", \"image\":\"pingone.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"wordpress\":{\"label\":\"WordPress\", \"image\":\"WordPress.png\", \"setupguide\":\"https://plugins.vendor.example/aspnet-oauth-sso-using-wordpress-as-oauth-server\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"melronix\":{\"label\":\"MelroNix\", \"image\":\"melronix.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-vendor-idp-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"authanvil\":{\"label\":\"Authanvil\", \"image\":\"authanvil.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"bitium\":{\"label\":\"Bitium\", \"image\":\"bitium.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"ca-identity\":{\"label\":\"CA Identity\", \"image\":\"ca-identity.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"centrify\":{\"label\":\"Centrify\", \"image\":\"centrify.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-centrify-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"cyberark\":{\"label\":\"CyberArk\", \"image\":\"cyberark.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-cyberark-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"duo\":{\"label\":\"Duo\", \"image\":\"duo.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-duo-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"degreed\":{\"label\":\"Degreed\", \"image\":\"degreed.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-degreed-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"fonteva\":{\"label\":\"Fonteva\", \"image\":\"fonteva.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"fusionauth\":{\"label\":\"FusionAuth\", \"image\":\"fusionauth.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-fusionauth-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"gluu-server\":{\"label\":\"Gluu Server\", \"image\":\"gluu-server.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-gluu-server-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"jumpcloud\":{\"label\":\"JumpCloud\", \"image\":\"Jumpcloud.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-jumpcloud-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"netiq\":{\"label\":\"NetIQ\", \"image\":\"netiq.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"openam\":{\"label\":\"OpenAM\", \"image\":\"openam.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"openathens\":{\"label\":\"OpenAthensID\", \"image\":\"openathensid.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"oracle-enterprise-manager\":{\"label\":\"Oracle\", \"image\":\"oracle-enterprise-manager.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"phenixid\":{\"label\":\"PhenixID\", \"image\":\"phenixid.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"rsa-secureid\":{\"label\":\"RSA SecureID\", \"image\":\"rsa-secureid.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"secureauth\":{\"label\":\"SecureAuth\", \"image\":\"secureauth.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"siteminder\":{\"label\":\"SiteMinder\", \"image\":\"siteminder.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"shibboleth2\":{\"label\":\"Shibboleth 2\", \"image\":\"shibboleth2.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-shibboleth-2-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"shibboleth3\":{\"label\":\"Shibboleth 3\", \"image\":\"shibboleth3.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"simplesaml\":{\"label\":\"SimpleSAML\", \"image\":\"simplesaml.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"surfconext\":{\"label\":\"SurfConext\", \"image\":\"surfconext.png\", \"setupguide\":\"\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"vmware\" :{\"label\" : \"VMware\",\"image\":\"vmware.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-vmware-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"wso2\":{\"label\":\"WSO2\", \"image\":\"wso2.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-wso2-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"absorb-lms\":{\"label\":\"AbsorbLMS\", \"image\":\"absorb-lms.png\", \"setupguide\":\"https://plugins.vendor.example/asp-net-saml-sso-using-absorb-lms-as-idp\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"custom-idp\":{\"label\":\"Custom IDP\", \"image\":\"custom-idp.png\", \"setupguide\":\"https://plugins.vendor.example/asp-dot-net-saml-2-0-single-sign-sso-connector#steps\", \"videoguide\" : \"\"},\r\n" +
                "\t\t\t\t\"multi-tenant-app\":{\"label\":\"Multi-Tenant IDP\", \"image\":\"custom-idp.png\", \"setupguide\":\"https://plugins.vendor.example/asp-dot-net-saml-2-0-single-sign-sso-connector#steps\", \"videoguide\" : \"\"}\r\n" +
                "\t\t\t}"
            );
            
            // The class has no fields, so the returned dictionary is the only reference to the
            // parsed data. Lookups on it are case-sensitive because the dictionary uses the
            // default ordinal string comparer, so "Custom-IDP" would not find "custom-idp".
            return apps;
        }
    }
}
