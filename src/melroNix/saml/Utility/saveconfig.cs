/*
 * Stores the settings of every SAML identity provider in one config entry, "appslist". It is a
 * JSON object that maps each app id (the posted "idpname") to a JSON string holding that app's own
 * key-value settings. The appslist methods read the whole entry through Utils.getConfig and decode
 * both levels with Newtonsoft.Json. The writing methods encode both levels again and store the
 * whole entry back with updateConfig. saveorupdateAppConfiguration turns posted forms into this
 * shape and redirects. The getters find one app by id or by issuer, or return one setting.
 * savespconfig writes flat top-level keys instead.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Threading.Tasks;
namespace melroNix.saml.Utility
{
    /// <summary>
    /// Class to save configurations. Every configuration retrieved and saved passes
    /// through this class.
    /// </summary>
    public class saveconfig
    {
        /// <summary>
        /// method used to update specific IdP configuration
        /// </summary>
        public static void updateSpecificIdPConfiguration(string appid, string key, string value, IConfiguration configuration)
        {
            // Reads, changes and writes one setting of one app. It decodes the app's inner JSON,
            // sets or adds the key, then encodes both levels again and stores all of appslist,
            // other apps included.
            Utils utils = new Utils(configuration);
            string appslist = utils.getConfig("appslist");
            Dictionary<string, string> dict = new Dictionary<string, string>();

            // With no appslist there is no app to update, so the call writes nothing and does not
            // create one.
            if (string.IsNullOrEmpty(appslist))
            {
                return;
            }                
            else
            {
                dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(appslist);
            }
            // appid must already be a key of appslist: the indexer throws KeyNotFoundException for
            // an unknown id.
            string app_conf_str = dict[appid];
            Dictionary<string, string> app_conf_dict = new Dictionary<string, string>();
            // An empty stored string starts a fresh settings map, so the key is simply added to
            // it.
            if (!string.IsNullOrEmpty(app_conf_str))
            {
                app_conf_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(app_conf_str);
            }

            if (app_conf_dict.ContainsKey(key))
            {
                app_conf_dict[key] = value;
            }
            else
            {
                app_conf_dict.Add(key, value);
            }
            // Example: inner {"ssourl":"a"} with key ssourl and value b becomes the string
            // {"ssourl":"b"}. That string is stored as the value for appid, so appslist holds JSON
            // nested inside JSON strings.
            app_conf_str = JsonConvert.SerializeObject(app_conf_dict);
            app_conf_dict.Clear();
            dict[appid] = app_conf_str;
            appslist = JsonConvert.SerializeObject(dict);
            utils.updateConfig("appslist", appslist);
        }

        /// <summary>
        /// Method to get specicifc idp configuration
        /// </summary>
        public static string GetSpecificIdPConfiguration(string appid, string key, IConfiguration configuration)
        {
            // Returns "" for every missing piece: no appslist, an empty appid, an unknown appid,
            // empty app settings, or an absent key. A caller cannot tell an empty stored value
            // from a missing one.
            Utils utils = new Utils(configuration);
            string appslist = utils.getConfig("appslist");
            Dictionary<string, string> dict = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(appslist) || string.IsNullOrEmpty(appid))
            {
                return "";
            }
            else
            {
                dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(appslist);
            }
            string app_conf_str = "";
            if (dict.ContainsKey(appid))
            {
                app_conf_str = dict[appid];
            }
            Dictionary<string, string> app_conf_dict = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(app_conf_str))
            {
                app_conf_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(app_conf_str);
            }
            if (app_conf_dict.ContainsKey(key))
                return app_conf_dict[key];
            else
                return "";
        }

        /// <summary>
        ///  This method is used to save IdP configuration.
        /// </summary>
        /// <param name="dict">A dictionary of key-value configuration pair.</param>
        /// <param name="pageurl">the return url path of the page from where this 
        /// method was called.</param>
        public async static Task saveorupdateAppConfiguration
            (Dictionary<string, string> dict, string pageurl, HttpContext httpContext, IConfiguration configuration, RequestDelegate _next)
        {
            // Takes one of two paths. When appslist exists, the posted idpname must name an
            // existing app, and the posted fields are merged into its stored settings. When
            // appslist is empty, a new app is built from Utils.Default_obj and becomes the only
            // entry. Every path except the unknown-app case ends with a redirect to pageurl.
            LogWriter logger = new LogWriter(configuration);
            Utils utils = new Utils(configuration);
            string appslist = utils.getConfig("appslist");
            Dictionary<string, object> appslist_dict = null;
            Dictionary<string, string> app_conf_dict = new Dictionary<string, string>();
            string app_id = "";
            // Checkbox settings, stored as "checked" or "". They are set to "" before posted
            // values are applied, so that a box left unposted ends up off.
            string[] checkboxesTobeUnset = { "autoredirect", "signedloginreq", "signedlogoutreq", "headerbasedauth",
                                             "cookiebasedauth","encryptedassert", "formsauthentication" };
            if (!string.IsNullOrEmpty(appslist))
            {
                // Values are read as objects. Each one is an app's inner JSON string, turned back
                // into text with ToString below.
                appslist_dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(appslist);
            }
            // Any exception in this block is only logged, and the redirect after the catch still
            // runs. Examples are a dict with no "idpname", a malformed stored JSON, or form arrays
            // of unequal length.
            try
            {
                if (appslist_dict != null)
                {
                    // Only an existing app is merged here. An unknown idpname while other apps
                    // exist goes to ErrorHandling.AppAlreadyConfigured and returns without
                    // redirecting.
                    if (appslist_dict.ContainsKey(dict["idpname"]))
                    {
                        string selected_app_conf = appslist_dict[dict["idpname"]].ToString();
                        app_conf_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(selected_app_conf);
                        // Unchecked boxes are not posted, so the login options form starts them unset.
                        if (dict.ContainsKey("loginoptions"))
                        {
                            foreach (string key in checkboxesTobeUnset)
                            {
                                app_conf_dict[key] = "";
                            }
                        }
                        // Maps each posted pair onto app_conf_dict. A key that no branch names
                        // falls through to the final else and is stored under its own name, so any
                        // extra form field becomes a setting.
                        foreach (KeyValuePair<string, string> pair in dict)
                        {
                            if (pair.Key == "idpname")
                            {
                                // app_id is only the key the merged settings are written back
                                // under. It is not stored inside the settings.
                                app_id = pair.Value;
                                continue;
                            }
                            else if (pair.Key == "loginbinding")
                            {
                                // A radio choice becomes two flags that exclude each other. Any
                                // value other than "http-redirect" selects http-post.
                                if (pair.Value == "http-redirect")
                                {
                                    app_conf_dict["http-redirect"] = "checked";
                                    app_conf_dict["http-post"] = "";
                                }
                                else
                                {
                                    app_conf_dict["http-redirect"] = "";
                                    app_conf_dict["http-post"] = "checked";
                                }
                                continue;
                            }
                            else if (pair.Key == "app_endpoint_after_login")
                            {
                                app_conf_dict["app_endpoint_after_login"] = pair.Value;                                
                            }
                            else if (pair.Key == "isMultitenant")
                            {
                                app_conf_dict["isMultitenant"] = pair.Value;
                            }
                            else if (pair.Key == "sessattrprefix")
                            {
                                app_conf_dict["sessattrprefix"] = pair.Value;
                            }
                            else if (pair.Key == "logoutbinding")
                            {
                                // Same two-flag scheme for logout. Any value other than
                                // "logout-http-redirect" selects logout-http-post.
                                if (pair.Value == "logout-http-redirect")
                                {
                                    app_conf_dict["logout-http-redirect"] = "checked";
                                    app_conf_dict["logout-http-post"] = "";
                                }
                                else
                                {
                                    app_conf_dict["logout-http-redirect"] = "";
                                    app_conf_dict["logout-http-post"] = "checked";
                                }
                                continue;
                            }
                            else if (pair.Key == "headerbasedauth")
                            {
                                // The box is set only when the posted value equals the field's own
                                // name. Otherwise the stored value stays: "" when cleared above,
                                // or its earlier state.
                                if (pair.Value == "headerbasedauth")
                                    app_conf_dict["headerbasedauth"] = "checked";
                                continue;
                            }
                            else if (pair.Key == "cookiebasedauth")
                            {
                                if (pair.Value == "cookiebasedauth")
                                    app_conf_dict["cookiebasedauth"] = "checked";
                                continue;
                            }
                            else if (pair.Key == "autoredirect")
                            {
                                if (pair.Value == "autoredirect")
                                    app_conf_dict["autoredirect"] = "checked";
                                continue;
                            }
                            else if (pair.Key == "encryptedassert")
                            {
                                if (pair.Value == "encryptedassert")
                                    app_conf_dict["encryptedassert"] = "checked";
                                continue;
                            }
                            else if (pair.Key == "formsauthentication")
                            {
                                if (pair.Value == "formsauthentication")
                                    app_conf_dict["formsauthentication"] = "checked";
                                continue;
                            }
                            else
                            {
                                // Repeated fields are read whole from Request.Form, because dict
                                // holds one value per key. The rebuilt map replaces
                                // custom_attributes when either key is seen, so it is simply built
                                // again for the second key.
                                if (pair.Key == "attribute_name" || pair.Key == "attribute_value")
                                {
                                    string[] customAttributeKeys = (string[])httpContext.Request.Form["attribute_name"];
                                    string[] customAttributeValues = (string[])httpContext.Request.Form["attribute_value"];
                                    Dictionary<string, string> attributes = null;

                                    // When no names are posted, the pair falls through to the
                                    // branches below and ends up stored under its own key.
                                    if (customAttributeKeys != null && customAttributeKeys.Length > 0)
                                    {
                                        attributes = new Dictionary<string, string>();
                                        for (int i = 0; i < customAttributeKeys.Length; i++)
                                        {
                                            // A row is kept when either side is non-empty, and a
                                            // repeated name keeps its last value. The values array
                                            // must be at least as long as the names array.
                                            // Example: names [email, "", ""] with values [mail, x,
                                            // ""] give {"email":"mail","":"x"}.
                                            if ((customAttributeKeys[i] != "") || (customAttributeValues[i] != ""))
                                            {
                                                attributes[customAttributeKeys[i]] = customAttributeValues[i];
                                            }
                                        }
                                        string custom_attributes = "";
                                        if (attributes != null)
                                            custom_attributes = JsonConvert.SerializeObject(attributes);
                                        app_conf_dict["custom_attributes"] = custom_attributes;
                                        continue;
                                    }
                                }
                                if (pair.Key == "role_name" || pair.Key == "role_value")
                                {
                                    // Same row scheme as the attributes, built from role_name and
                                    // role_value into custom_roles.
                                    string[] rolemappingkey = (string[])httpContext.Request.Form["role_name"];
                                    string[] rolemappingvalue = (string[])httpContext.Request.Form["role_value"];
                                    Dictionary<string, string> rolemapping = null;

                                    if (rolemappingkey != null && rolemappingkey.Length > 0)
                                    {
                                        rolemapping = new Dictionary<string, string>();
                                        for (int i = 0; i < rolemappingkey.Length; i++)
                                        {
                                            if ((rolemappingkey[i] != "") || (rolemappingvalue[i] != ""))
                                            {
                                                rolemapping[rolemappingkey[i]] = rolemappingvalue[i];
                                            }
                                        }
                                        string custom_roles = "";
                                        if (rolemapping != null)
                                            custom_roles = JsonConvert.SerializeObject(rolemapping);
                                        app_conf_dict["custom_roles"] = custom_roles;
                                        continue;
                                    }
                                }
                                // excludeurls is written as its own top-level config key, not into
                                // the app's settings. It then reaches the end of the loop body.
                                if (pair.Key == "excludeurls")
                                {
                                    utils.updateConfig("excludeurls", pair.Value);
                                }
                                else
                                {
                                    app_conf_dict[pair.Key] = pair.Value;
                                    continue;
                                }
                            }
                        }
                        // Replaces the app's stored string with the merged settings and writes
                        // back all of appslist, other apps included.
                        string app_conf = JsonConvert.SerializeObject(app_conf_dict);
                        if (!string.IsNullOrEmpty(app_id))
                        {
                            appslist_dict[app_id] = app_conf;
                        }
                        if (appslist_dict != null)
                        {
                            utils.updateConfig("appslist", JsonConvert.SerializeObject(appslist_dict));
                        }
                    }
                    else
                    {
                        await ErrorHandling.AppAlreadyConfigured(httpContext);
                        return;
                    }
                }
                else
                {
                    // Path for the first app: it starts from Utils.Default_obj, so any setting
                    // that is not posted keeps its default.
                    Dictionary<string, string> app_dict = new Dictionary<string, string>();
                    if (appslist_dict == null)
                    {
                        app_dict = utils.Default_obj();
                    }
                    // Only the keys named below are copied into the new app. Other posted fields
                    // are ignored here, unlike the catch-all of the merge path.
                    foreach (KeyValuePair<string, string> pair in dict)
                    {
                        if (pair.Key == "idpname")
                        {
                            app_id = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "idp_issuer")
                        {
                            app_dict["idp_issuer"] = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "isMultitenant")
                        {
                            app_dict["isMultitenant"] = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "ssourl")
                        {
                            app_dict["ssourl"] = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "idp_cert")
                        {
                            app_dict["idp_cert"] = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "sessattrprefix")
                        {
                            app_dict["sessattrprefix"] = pair.Value;
                            continue;
                        }
                        else if (pair.Key == "loginbinding")
                        {
                            if (pair.Value == "http-redirect")
                            {
                                app_dict["http-redirect"] = "checked";
                                app_dict["http-post"] = "";
                            }
                            else
                            {
                                app_dict["http-redirect"] = "";
                                app_dict["http-post"] = "checked";
                            }
                            continue;
                        }
                        else if (pair.Key == "logoutbinding")
                        {
                            if (pair.Value == "logout-http-redirect")
                            {
                                app_dict["logout-http-redirect"] = "checked";
                                app_dict["logout-http-post"] = "";
                            }
                            else
                            {
                                app_dict["logout-http-redirect"] = "";
                                app_dict["logout-http-post"] = "checked";
                            }
                            continue;
                        } else if (pair.Key == "idpconfig")
                        {
                            if(!dict.ContainsKey("loginoptions"))
                            {
                                foreach(string key in checkboxesTobeUnset)
                                {
                                    app_dict[key] = "";
                                }
                            }
                            continue;

                        }else if (pair.Key == "excludeurls")
                        {
                            utils.updateConfig("excludeurls", pair.Value);
                        }
                    }
                    string app_conf = JsonConvert.SerializeObject(app_dict);
                    // With an app id, appslist is created holding only this app, and it is written
                    // below.
                    if (!string.IsNullOrEmpty(app_id))
                    {
                        appslist_dict = new Dictionary<string, object>
                        {
                            {app_id, app_conf }
                        };
                    }
                    else
                    {
                        // Without an idpname nothing is stored. The redirect here is set again
                        // after the catch.
                        httpContext.Response.Clear();
                        httpContext.Response.Redirect(pageurl);
                    }
                    if (appslist_dict != null)
                    {
                        utils.updateConfig("appslist", JsonConvert.SerializeObject(appslist_dict));
                    }
                }
            }
            catch (Exception e)
            {
                // Only the exception message reaches the admin log. The user sees no error and is
                // still redirected.
                logger.LogWrite(LogLevel.Admin, "Exception Caught while Saving Configuration >> " + e.Message);
            }
            httpContext.Response.Clear();
            httpContext.Response.Redirect(pageurl);

        }

        /// <summary>
        /// Method to get particular IdP Configuration.
        /// </summary>
        /// <param name="appid">name of the application.</param>
        /// <param name="httpContext">value of the current HttpContext in middleware.</param>
        /// <returns>returns the application configuration corresponding to appid from the 
        /// database.</returns>
        public static Dictionary<string, string> getAppConfig(string appid, HttpContext httpContext, IConfiguration configuration)
        {
            // Returns the app's settings map, or null when appslist is empty, the app is unknown,
            // or its stored string is empty. In each null case a message with the HTML-encoded
            // appid is written to the response, so callers must treat null as already answered.
            Utils utils = new Utils(configuration);
            string appslist = utils.getConfig("appslist");
            Dictionary<string, string> appslist_dict = null;
            Dictionary<string, string> app_conf_dict = null;
            if (!string.IsNullOrEmpty(appslist))
            {
                // Values are read as strings, which matches how the save methods store each app as
                // a JSON string.
                appslist_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(appslist);
            }
            bool app_exists = false;
            if (appslist_dict != null)
            {
                // Keys are compared with string ==, which is ordinal and case-sensitive, and the
                // loop stops at the first match.
                foreach(KeyValuePair<string,string> kv in appslist_dict)
                {
                    if(kv.Key ==  appid )
                    {
                        app_exists = true;
                        if (!string.IsNullOrEmpty(kv.Value))
                        {
                            app_conf_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(kv.Value);
                            break;
                        }
                        else
                        {
                            httpContext.Response.WriteAsync("Configuration found empty for this application with the name :" + HtmlEncoder.Default.Encode(appid));
                            break;
                        }
                    }
                }
                
            }
            if(!app_exists)
            {
                // appid may be null here, so it is replaced by "" before encoding.
                httpContext.Response.WriteAsync("No application found configured with the name :" + HtmlEncoder.Default.Encode(appid ?? ""));
            }
            return app_conf_dict;

        }

        public static Dictionary<string,string> getAppConfigfromIssuer(string issuer, HttpContext httpContext, IConfiguration configuration)
        {
            // Finds an app whose settings have idp_issuer equal to issuer. It returns a one-entry
            // map from that app id to the app's raw JSON settings string, not the parsed settings.
            // With no match it returns an empty map, not null.
            Utils utils = new Utils(configuration);
            string appslist = utils.getConfig("appslist");
            Dictionary<string,string> appslist_dict = null;
            Dictionary<string, string> app_conf_dict = null;
            Dictionary<string, string> app_conf_kv = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(appslist))
            {
                appslist_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(appslist);
            }
            if (appslist_dict != null)
            {
                foreach (KeyValuePair<string, string> kv in appslist_dict)
                    {
                    if (!string.IsNullOrEmpty(kv.Value))
                    {
                            app_conf_dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(kv.Value);
                        }
                    // Exact, case-sensitive match on idp_issuer. When several apps share an
                    // issuer, the first one enumerated wins.
                    if (app_conf_dict != null && app_conf_dict.ContainsKey("idp_issuer") && app_conf_dict["idp_issuer"] == issuer)
                    {
                        app_conf_kv = new Dictionary<string, string>();
                        app_conf_kv.Add(kv.Key, kv.Value);
                        break;
                    }

                }

            }
            
            return app_conf_kv;
        }

        /// <summary>
        /// Method to save Service Provider configuration.
        /// </summary>
        /// <param name="dict">Dictionary containing configurations as key-value pairs.</param>
        /// <param name="pageurl">the return url path of the page from where this 
        /// method was called.</param>
        public async static Task savespconfig(Dictionary<string, string> dict, string pageurl, HttpContext httpContext, IConfiguration configuration)
        {
            // Writes each pair as its own top-level config key, not into the IdP settings nested
            // in appslist. A null dict writes nothing but still redirects.
            Utils utils = new Utils(configuration);
            if (dict != null)
            {
                foreach (KeyValuePair<string, string> pair in dict)
                {
                    utils.updateConfig(pair.Key, pair.Value);
                }
            }
            // The redirect happens on the client through a script, not an HTTP redirect. pageurl
            // is escaped with JavaScriptEncoder because it is placed inside a single-quoted script
            // string.
            httpContext.Response.ContentType = "text/html";
            await httpContext.Response.WriteAsync("<html><body>" +
                "<script>" +
                "window.location.href='" + JavaScriptEncoder.Default.Encode(pageurl) + "'" +
                "</script>" + "</body></html>");

        }
    }
}
