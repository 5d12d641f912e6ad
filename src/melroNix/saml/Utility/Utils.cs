/*
 * Stores the module's settings as add elements of an XML file in the process's current directory,
 * and falls back to the host configuration for keys the file lacks. Each read and write reloads
 * the file under one process-wide lock, so instances share nothing but that file. The other
 * members are helpers with no settings state: a connectivity probe, the base-URL builder, a
 * reversible string encoding and the starting entry for a new IdP.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace melroNix.saml.Utility
{
    /// <summary>
    /// The module's settings, kept as appSettings entries in the saml.config file in the folder
    /// the host runs in (where LogWriter writes too). A key the file lacks is read from the host's
    /// configuration, so a host can preset it in appsettings.json.
    /// </summary>
    public class Utils
    {
        /// <summary>
        /// Static, so all instances serialize their file access on one object.
        /// </summary>
        private static readonly Object _lock = new Object();
        private IConfiguration configuration;
        public Utils(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        private static string ConfigPath()
        {
            return Path.Combine(Directory.GetCurrentDirectory(), "saml.config");
        }

        private static XDocument LoadConfig()
        {
            if (File.Exists(ConfigPath()))
            {
                return XDocument.Load(ConfigPath());
            }
            // With no file yet, reads see an empty appSettings; the file only appears with the
            // first updateConfig.
            return new XDocument(new XElement("configuration", new XElement("appSettings")));
        }

        public string getConfig(string key)
        {
            lock (_lock)
            {
                // An entry with an empty value still counts, so it gives "" and hides the host's
                // value for that key.
                XElement entry = LoadConfig().Descendants("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
                if (entry != null)
                {
                    return (string)entry.Attribute("value") ?? "";
                }
            }
            // Reached only when the file lacks the key; a null configuration or an absent host key
            // gives "".
            return configuration?[key] ?? "";
        }

        public void updateConfig(string key, string value)
        {
            lock (_lock)
            {
                XDocument config = LoadConfig();
                // An existing file must have appSettings under its root, or Element gives null and
                // the Add below throws.
                XElement appSettings = config.Root.Element("appSettings");
                XElement entry = appSettings.Elements("add").FirstOrDefault(e => (string)e.Attribute("key") == key);
                if (entry == null)
                {
                    appSettings.Add(new XElement("add", new XAttribute("key", key), new XAttribute("value", value ?? "")));
                }
                else
                {
                    entry.SetAttributeValue("value", value ?? "");
                }
                config.Save(ConfigPath());
            }
        }

        public bool is_customer_registered()
        {
            return !string.IsNullOrEmpty(getConfig("admin_customer_key")) && !string.IsNullOrEmpty(getConfig("admin_api_key"))
                && !string.IsNullOrEmpty(getConfig("customer_token"));
        }

        /// <summary>
        /// Whether the vendor host in mo_saml_host_name answers within a few seconds.
        /// </summary>
        public bool CheckForInternetConnection()
        {
            try
            {
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    // An empty or malformed host name, a refused connection or the 5-second
                    // timeout all throw and end in false; a non-2xx status also gives false.
                    using (HttpResponseMessage response = client.GetAsync(getConfig("mo_saml_host_name")).Result)
                    {
                        return response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The application's base URL, from the request's scheme, host and path base, ending in "/".
        /// </summary>
        public static string baseurl(HttpContext httpContext)
        {
            HttpRequest request = httpContext.Request;
            return request.Scheme + "://" + request.Host.Value + request.PathBase.Value + "/";
        }

        private static Aes TrialCipher()
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes("melroNix.saml.trial"));
            aes.IV = new byte[16];
            return aes;
        }

        public static string encrypt(string text)
        {
            using (Aes aes = TrialCipher())
            {
                // PKCS7 padding rounds up to whole 16-byte blocks: a 10-byte text gives 16 bytes,
                // which is 24 Base64 characters.
                return Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV));
            }
        }

        public static string decrypt(string text)
        {
            using (Aes aes = TrialCipher())
            {
                // Non-Base64 input throws FormatException, and altered bytes usually fail the
                // padding check with CryptographicException; neither is caught here.
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(text), aes.IV));
            }
        }

        /// <summary>
        /// The entry of a new IdP before the form's values go in.
        /// </summary>
        public Dictionary<string, string> Default_obj()
        {
            return new Dictionary<string, string>
            {
                { "spissuer", "" },
                { "http-redirect", "checked" },
                { "http-post", "" },
            };
        }
    }
}
