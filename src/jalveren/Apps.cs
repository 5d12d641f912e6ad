/*
 * Holds a fixed catalogue of identity provider entries as a JSON text literal and turns it into
 * nested dictionaries on request. The single method builds the text, parses it with the
 * framework's JavaScriptSerializer and returns the result. No state is kept between calls, so
 * every call parses the literal again and returns newly built dictionaries. The outer key is a
 * short provider id such as "azure-ad", and the inner dictionary holds that provider's display
 * label, image file name, setup guide link and video guide link.
 */
using System.Web;
using System.Collections.Generic;

namespace jalveren
{
    /// <summary>
    /// Has no fields and no constructor logic, because the catalogue lives only inside the method,
    /// so every instance yields the same data.
    /// </summary>
    public class Apps
    {
        /// <summary>
        /// Returns a map from provider id to its attribute map, so a caller reads a value in two
        /// steps: for example, getApps()["adfs"]["label"] gives "ADFS". Indexing with an unknown id
        /// or attribute name throws KeyNotFoundException, so callers unsure of a key should use
        /// TryGetValue. The result is parsed anew on each call, so changes a caller makes to it do
        /// not reach later calls.
        /// </summary>
        public Dictionary<string, Dictionary<string, string>> getApps()
        {
            // Starts as null but is always replaced by the parse result below before it is
            // returned.
            Dictionary<string, Dictionary<string, string>> json = null;
            // Each doubled quote in this verbatim string stands for one quote character, so
            // ""videoguide"" : """" reaches the parser as "videoguide" : "", an empty value.
            // Entries without a guide keep the key with an empty string, so lookups of setupguide
            // or videoguide succeed for every entry and callers must test for empty instead. Every
            // inner value is a quoted string, matching the string value type of the inner
            // dictionaries. The uneven spaces around colons and the stray tab are ordinary JSON
            // whitespace.
            string str
            = @"{
				""azure-ad"":{""label"":""Azure AD"", ""image"":""azure-ad.png"", ""setupguide"":""https://guides.example/idp/azure-ad"", ""videoguide"" : ""https://www.youtube.com/watch?v=vCqK0-73gzY""},
				""adfs"":{""label"":""ADFS"", ""image"":""adfs.png"", ""setupguide"":""https://guides.example/idp/adfs"", ""videoguide"" : """"},
				""azure-b2c"":{""label"":""Azure B2C"", ""image"":""azure-b2c.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""okta"":{""label"":""Okta"", ""image"":""okta.png"", ""setupguide"":""https://guides.example/idp/okta"", ""videoguide"" : ""https://www.youtube.com/watch?v=0Hea1kKOqzk&list=PL2vweZ-PcNpfCfJQtXZZj4DQnBn50bl0O&index=7""},
				""onelogin"":{""label"":""OneLogin"", ""image"":""onelogin.png"", ""setupguide"":""https://guides.example/idp/onelogin"", ""videoguide"" : ""https://www.youtube.com/watch?v=KjnjHA829p4&list=PL2vweZ-PcNpfCfJQtXZZj4DQnBn50bl0O&index=7""},
				""auth0"":{""label"":""Auth0"", ""image"":""auth0.png"", ""setupguide"":""https://guides.example/idp/auth0"", ""videoguide"" : ""https://www.youtube.com/watch?v=Eaar9zRcZ9g""},
				""salesforce"":{""label"":""Salesforce"", ""image"":""salesforce.png"", ""setupguide"":""https://guides.example/idp/salesforce"", ""videoguide"" : ""https://www.youtube.com/watch?v=e9af72gPH3Q""},
				""pingfederate"":{""label"":""PingFederate"", ""image"":""pingfederate.png"", ""setupguide"":""https://guides.example/idp/pingfederate"", ""videoguide"" : """"},
				""shibboleth1"":{""label"":""Shibboleth 1"", ""image"":""shibboleth1.png"", ""setupguide"":""https://guides.example/idp/shibboleth"", ""videoguide"" : """"},
				""classlink"":{""label"":""ClassLink"", ""image"":""classlink.png"", ""setupguide"":"""", ""videoguide"" : """"},				
				""google-apps"":{""label"":""Google Apps"", ""image"":""google-apps.png"", ""setupguide"":""https://guides.example/idp/google-apps"", ""videoguide"" : """"},
				""jboss-keycloak"":{""label"":""KeyCloak"", ""image"":""jboss-keycloak.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""office365"":{""label"":""Office365"",""image"":""office365.png"",""setupguide"":""https://guides.example/idp/office-365"", ""videoguide"" : """"},
				""salesforcecommunity"":{""label"":""Salesforce Com."", ""image"":""salesforce.png"", ""setupguide"":""https://guides.example/idp/salesforce-community"", ""videoguide"" : """"},
				""pingone"":{""label"":""PingOne"", ""image"":""pingone.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""wordpress"":{""label"":""WordPress"", ""image"":""WordPress.png"", ""setupguide"":""https://guides.example/oauth/wordpress"", ""videoguide"" : """"},
				""melronix"":{""label"":""MelroNix"", ""image"":""melronix.png"", ""setupguide"":""https://guides.example/idp/vendor-idp"", ""videoguide"" : """"},
				""authanvil"":{""label"":""Authanvil"", ""image"":""authanvil.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""bitium"":{""label"":""Bitium"", ""image"":""bitium.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""ca-identity"":{""label"":""CA Identity"", ""image"":""ca-identity.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""centrify"":{""label"":""Centrify"", ""image"":""centrify.png"", ""setupguide"":""https://guides.example/idp/centrify"", ""videoguide"" : """"},
				""cyberark"":{""label"":""CyberArk"", ""image"":""cyberark.png"", ""setupguide"":""https://guides.example/idp/cyberark"", ""videoguide"" : """"},
				""duo"":{""label"":""Duo"", ""image"":""duo.png"", ""setupguide"":""https://guides.example/idp/duo"", ""videoguide"" : """"},
				""degreed"":{""label"":""Degreed"", ""image"":""degreed.png"", ""setupguide"":""https://guides.example/idp/degreed"", ""videoguide"" : """"},
				""fonteva"":{""label"":""Fonteva"", ""image"":""fonteva.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""fusionauth"":{""label"":""FusionAuth"", ""image"":""fusionauth.png"", ""setupguide"":""https://guides.example/idp/fusionauth"", ""videoguide"" : """"},
				""gluu-server"":{""label"":""Gluu Server"", ""image"":""gluu-server.png"", ""setupguide"":""https://guides.example/idp/gluu-server"", ""videoguide"" : """"},
				""jumpcloud"":{""label"":""JumpCloud"", ""image"":""Jumpcloud.png"", ""setupguide"":""https://guides.example/idp/jumpcloud"", ""videoguide"" : """"},
				""netiq"":{""label"":""NetIQ"", ""image"":""netiq.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""openam"":{""label"":""OpenAM"", ""image"":""openam.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""openathens"":{""label"":""OpenAthensID"", ""image"":""openathensid.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""oracle-enterprise-manager"":{""label"":""Oracle"", ""image"":""oracle-enterprise-manager.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""phenixid"":{""label"":""PhenixID"", ""image"":""phenixid.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""rsa-secureid"":{""label"":""RSA SecureID"", ""image"":""rsa-secureid.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""secureauth"":{""label"":""SecureAuth"", ""image"":""secureauth.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""siteminder"":{""label"":""SiteMinder"", ""image"":""siteminder.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""shibboleth2"":{""label"":""Shibboleth 2"", ""image"":""shibboleth2.png"", ""setupguide"":""https://guides.example/idp/shibboleth-2"", ""videoguide"" : """"},
				""shibboleth3"":{""label"":""Shibboleth 3"", ""image"":""shibboleth3.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""simplesaml"":{""label"":""SimpleSAML"", ""image"":""simplesaml.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""surfconext"":{""label"":""SurfConext"", ""image"":""surfconext.png"", ""setupguide"":"""", ""videoguide"" : """"},
				""vmware"" :{""label"" : ""VMware"",""image"":""vmware.png"", ""setupguide"":""https://guides.example/idp/vmware"", ""videoguide"" : """"},
				""wso2"":{""label"":""WSO2"", ""image"":""wso2.png"", ""setupguide"":""https://guides.example/idp/wso2"", ""videoguide"" : """"},
				""absorb-lms"":{""label"":""AbsorbLMS"", ""image"":""absorb-lms.png"", ""setupguide"":""https://guides.example/idp/absorb-lms"", ""videoguide"" : """"},
				""custom-idp"":{""label"":""Custom IDP"", ""image"":""custom-idp.png"", ""setupguide"":""https://guides.example/connector#steps"", ""videoguide"" : """"},
				""multi-tenant-app"":{""label"":""Multi-Tenant IDP"", ""image"":""custom-idp.png"", ""setupguide"":""https://guides.example/connector#steps"", ""videoguide"" : """"}
			}";
            // A new serializer with nothing configured on it, used only for this one parse.
            System.Web.Script.Serialization.JavaScriptSerializer ser = new System.Web.Script.Serialization.JavaScriptSerializer();
            // The generic overload maps the top-level JSON object onto the outer dictionary and
            // each nested object onto an inner Dictionary<string, string>. Malformed text in the
            // literal would surface here as a parser exception on every call.
            json = ser.Deserialize<Dictionary<string, Dictionary<string, string>>>(str);

            // Returned directly, with no copy or caching, so the caller owns this instance and may
            // change it freely.
            return json;
        }

    }

}
