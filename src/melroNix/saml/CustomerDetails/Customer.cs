/*
 * Manages the local administrator account for the SAML middleware and its registration with a
 * remote REST host. It hashes and verifies the admin password, and it stores the admin id, hash
 * and customer keys through the Utils configuration helper. It also posts JSON to the host's
 * customer endpoints to look up, create and key a customer and to send contact messages.
 * Check_Signup and DelayedRegistration seed a default host name, then run check_customer_exist,
 * create_customer, get_customer_key and create_local_admin in that order. On success they sign the
 * admin in under the "moAdmin" scheme for twenty minutes. HTTP error bodies, when present, are
 * written to the current response.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Authentication;
using melroNix.saml.Utility;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace melroNix.saml.CustomerDetails
{
    /// <summary>
    /// Created per request: it holds that request's HttpContext for sign-in and error output, plus
    /// helpers built from the configuration passed to the constructor.
    /// </summary>
    public class Customer
    {
        IConfiguration configuration;
        public HttpContext httpcontext;
        /// <summary>
        /// Every stored setting read or written here (userid, password, mo_saml_host_name,
        /// admin_customer_key, admin_api_key, customer_token, submittedQuery and the SP URLs) goes
        /// through this helper's getConfig and updateConfig.
        /// </summary>
        private Utils utils;
        /// <summary>
        /// Log lines in this class are all written at LogLevel.Admin.
        /// </summary>
        private LogWriter logger;
        /// <summary>
        /// Constructor to obtain Request context and store configurations.
        /// </summary>
        /// <param name="httpcontext">HttpContext</param>
        /// <param name="configuration">Configuration</param>
        public Customer(HttpContext httpcontext, IConfiguration configuration)
        {
            this.httpcontext = httpcontext;
            this.configuration = configuration;
            // Both helpers are built from the same configuration, so settings written through
            // utils use the source this instance was given.
            utils = new Utils(configuration);
            logger = new LogWriter(configuration);
        }

        /// <summary>
        /// Checks a password against the Base64 string produced by HashPassword. A null stored hash
        /// returns false, a null password throws, and a string that is not valid Base64 makes
        /// Convert.FromBase64String throw. The stored bytes are split into salt and subkey, the
        /// subkey is derived again from the candidate password, and the two byte arrays are
        /// compared.
        /// </summary>
        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            if (hashedPassword == null)
            {
                return false;
            }
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            var hashBytes = Convert.FromBase64String(hashedPassword);
            // The layout is 0x31 = 49 bytes: one marker byte that must be zero, a 16-byte salt and
            // a 32-byte subkey (1 + 16 + 32 = 49). Any other length or marker returns false
            // without deriving anything.
            if (hashBytes.Length != 0x31 || hashBytes[0] != 0)
            {
                return false;
            }
            var salt = new byte[0x10];
            // Salt occupies bytes 1 through 16, immediately after the marker.
            Buffer.BlockCopy(hashBytes, 0x1, salt, 0x0, 0x10);
            var storedSubkey = new byte[0x20];
            // Subkey starts at 0x11 = 17 and runs 32 bytes, ending at index 48, the last byte of
            // the array.
            Buffer.BlockCopy(hashBytes, 0x11, storedSubkey, 0x0, 0x20);
            byte[] generatedSubkey;
            // Salt, iteration count (0x3e8 = 1000) and output length (32) must match HashPassword
            // exactly, or the same password yields a different subkey and verification fails.
            using (var deriveBytes = new Rfc2898DeriveBytes(password, salt, 0x3e8))
            {
                generatedSubkey = deriveBytes.GetBytes(0x20);
            }
            // SequenceEqual is true only when both arrays have the same length and every byte
            // matches in order.
            return storedSubkey.SequenceEqual(generatedSubkey);
        }
        /// <summary>
        /// Function to Check Validity of User.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <param name="password">User Password</param>
        /// <returns>True if Admin is Validated</returns>
        public async Task<bool> Validateuser(string email, string password)
        {
            // Both the admin id and the hash must already be stored. If either is empty, no local
            // admin exists yet, and the method returns false without touching the response.
            string Username = utils.getConfig("userid");
            string Password = utils.getConfig("password");
            // Seeds the default host name so that later remote calls in this class always have a
            // base URL to build on.
            if (String.IsNullOrEmpty(utils.getConfig("mo_saml_host_name")))
            {
                utils.updateConfig("mo_saml_host_name", "https://login.vendor.example");
            }
            if (!String.IsNullOrEmpty(Username) && !String.IsNullOrEmpty(Password))
            {
                // The email check uses ordinal, case-sensitive string equality, so "Admin@x" does
                // not match a stored "admin@x".
                if (email == Username && VerifyHashedPassword(Password, password))
                {
                    // The identity carries a single claim, "mo_saml_admin", holding the email, and
                    // its authentication type is "moAdmin", matching the scheme used at sign-in.
                    var principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim("mo_saml_admin", email) },
                        "moAdmin"));

                    // The ticket expires twenty minutes after sign-in, and IsPersistent asks the
                    // handler to keep it across browser sessions.
                    var authProperties = new AuthenticationProperties
                    {
                        ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                        IsPersistent = true,
                    };
                    // SignInAsync needs an authentication handler registered under "moAdmin";
                    // without one it throws.
                    await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                    return true;
                }
                else
                {
                    logger.LogWrite(LogLevel.Admin, "Display a view for Wrong Credentials");
                    // The wrong-credentials output is written to the response here, before false
                    // is returned.
                    await ErrorHandling.WrongCredentials(httpcontext);
                    return false;
                }
            }
            else
            {
                logger.LogWrite(LogLevel.Admin, "Load the Registration View");
                return false;
            }
        }
        /// <summary>
        /// Function to notify the License Activation.
        /// </summary>
        /// <returns>True if Successful</returns>
        public bool licenseVerifiedEmail()
        {
            // Posts a license-activation notice to the host's contact-us endpoint. It returns true
            // only when the reply body contains "Query submitted"; any other reply returns false.
            string URL = utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/contact-us";
            logger.LogWrite(LogLevel.Admin, "The Url is: " + URL);
            string username = utils.getConfig("userid");
            logger.LogWrite(LogLevel.Admin, "The UserID is:" + username);
            DateTime installationDate = DateTime.UtcNow;
            // The timestamp is the current UTC time formatted with DateTime.ToString under the
            // current culture.
            string query = "[ASP.NET SAML Middleware NuGet Package v7.0.2] : Customer License Activated - Installation Date: " + installationDate.ToString();
            // The request's Host value, including any port, is lowercased; "Site.Example:5001"
            // becomes "site.example:5001".
            string url = httpcontext.Request.Host.Value.ToLower();
            string ccEmail = "aspnetsupport@vendor.example";

            // Anonymous-type property names become the JSON keys: company, email, query and
            // ccEmail.
            string requestBody = JsonConvert.SerializeObject(new { company = url, email = username, query, ccEmail });
            WebRequest request = WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentLength = Encoding.UTF8.GetByteCount(requestBody);
            request.ContentType = "application/json; charset=UTF-8";
            string authHeader = "admin:admin";

            UTF8Encoding encoding = new UTF8Encoding();
            // The header value is "Basic " followed by the Base64 of the UTF-8 bytes of the
            // user:password pair.
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(encoding.GetBytes(authHeader)));
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(encoding.GetBytes(requestBody));
                }
                // The whole reply body is read into a string before the marker text is searched
                // for.
                string responseObject = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (responseObject.Contains("Query submitted"))
                {
                    return true;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                // A WebException without a response, such as a name-resolution failure, skips this
                // block and returns false at the end. Exceptions other than WebException reach the
                // caller.
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            // The error body is written to the current response with an "Error="
                            // prefix.
                            httpcontext.Response.WriteAsync("Error=" + error);
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Clears the stored SP issuer, single-logout URL and ACS URL to empty strings and stores
        /// the given base URL. No remote call is made.
        /// </summary>
        public void Deactivate_Trial_License(string baseurl)
        {
            utils.updateConfig("spissuer", string.Empty);
            utils.updateConfig("spslourl", string.Empty);
            utils.updateConfig("acsurl", string.Empty);
            utils.updateConfig("base_url", baseurl);
        }
        /// <summary>
        /// Function to check if Customer Exists.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <returns>True if Customer Exists</returns>
        public async Task<bool> check_customer_exist(string email)
        {
            // The URL is built first and replaced with the default host's endpoint when no host
            // name is stored. A null host therefore never produces a relative URL.
            String URL = utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/check-if-exists";
            if (string.IsNullOrEmpty(utils.getConfig("mo_saml_host_name")))
            {
                URL = "https://login.vendor.example/moas/rest/customer/check-if-exists";
            }
            logger.LogWrite(LogLevel.Admin, "The URL is : " + URL);
            // The body is a JSON object with a single "email" key.
            String requestBody = JsonConvert.SerializeObject(new { email });
            WebRequest request = WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentLength = Encoding.UTF8.GetByteCount(requestBody);
            request.ContentType = "Application/Json; charset=UTF-8";
            string authHeader = "admin:admin";
            UTF8Encoding encoding = new UTF8Encoding();
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(encoding.GetBytes(authHeader)));
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(encoding.GetBytes(requestBody));
                }
                string responseData = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
                // The reply is parsed as dynamic JSON, so the indexer on the next lines reads a
                // top-level field by name.
                dynamic parsedContent = JsonConvert.DeserializeObject<object>(responseData);
                logger.LogWrite(LogLevel.Admin, "Check Customer Result = " + responseData + "\nContent= " + parsedContent);
                // Only a status of exactly "CUSTOMER_NOT_FOUND" returns false. Every other status
                // falls through to return true at the end of the method.
                if (parsedContent["status"] == "CUSTOMER_NOT_FOUND")
                {
                    return false;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            // This branch returns false after writing the error body. A
                            // WebException without a response instead falls through to return
                            // true.
                            await httpcontext.Response.WriteAsync("Error=" + error);
                            return false;
                        }
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Function to HASH Password.
        /// </summary>
        /// <param name="password">User Password</param>
        /// <returns>Base64 encoded salt and hash</returns>
        public string HashPassword(string password)
        {
            // Derives a PBKDF2 subkey with Rfc2898DeriveBytes, using a fresh random 16-byte salt
            // and 1000 iterations. The salt and the 32-byte subkey are packed into the 49-byte
            // layout that VerifyHashedPassword expects, so the same password yields a different
            // string on each call.
            if (password == null)
            {
                throw new ArgumentNullException("password");
            }
            byte[] salt;
            byte[] subkey;
            using (var deriveBytes = new Rfc2898DeriveBytes(password, 0x10, 0x3e8))
            {
                salt = deriveBytes.Salt;
                subkey = deriveBytes.GetBytes(0x20);
            }
            // A new byte array starts zeroed, so index 0 stays 0, which is the marker
            // VerifyHashedPassword requires.
            var hashBytes = new byte[0x31];
            Buffer.BlockCopy(salt, 0, hashBytes, 1, 0x10);
            Buffer.BlockCopy(subkey, 0, hashBytes, 0x11, 0x20);
            // Encoding 49 bytes in Base64 produces 68 characters (17 groups of 3 bytes, each
            // becoming 4 characters).
            return Convert.ToBase64String(hashBytes);
        }

        /// <summary>
        /// Function to register a new Admin.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <param name="password">User Password</param>
        /// <returns>true if created successfully</returns>
        public async Task<bool> create_local_admin(string email, string password)
        {
            // Stores the email as userid and the hashed password, replacing any admin stored
            // before. Success returns true without awaiting anything.
            try
            {
                utils.updateConfig("userid", email);
                utils.updateConfig("password", HashPassword(password));
                return true;
            }
            catch (Exception excepNew)
            {
                // If storing fails, an HTML error page is written to the response and false is
                // returned.
                logger.LogWrite(LogLevel.Admin, "Error caught in creating local admin" + LogWriter.LogExceptionMessage(excepNew));
                try
                {
                    string results = "<html><body>Something went wrong. You can mail us at <a href='mailto:info@vendor.example'>info@vendor.example</a></body></html>";
                    httpcontext.Response.ContentType = "text/html";
                    await httpcontext.Response.WriteAsync(results);
                    return false;
                }
                catch (Exception excep2)
                {
                    logger.LogWrite(LogLevel.Admin, "Error caught in creating local admin content" + LogWriter.LogExceptionMessage(excep2));
                }
            }
            return false;
        }
        /// <summary>
        /// Function to Create Customer.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <param name="password">User Password</param>
        /// <returns>True if Customer is created Successfully.</returns>
        public bool create_customer(string email, string password)
        {
            // Registers a new customer on the remote host with a fixed company name, empty first
            // and last names and the plain password. On a SUCCESS status, it stores the returned
            // id, apiKey and token, then creates the local admin and returns that step's result.
            // Every other outcome returns false.
            string companyName = "Test Company";
            string firstName = "";
            string lastname = "";
            string areaofinterest = "ASP.NET SAML SSO Module";
            string URL = utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/add";

            string requestBody = JsonConvert.SerializeObject(new
            {
                firstname = firstName,
                lastname,
                areaOfInterest = areaofinterest,
                companyName,
                email,
                password,
            });
            WebRequest request = WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentLength = Encoding.UTF8.GetByteCount(requestBody);
            request.ContentType = "application/json; charset=UTF-8";
            UTF8Encoding encoding = new UTF8Encoding();
            request.Headers.Add("Authorization", "Basic");
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(encoding.GetBytes(requestBody));
                }

                string responseData = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
                dynamic parsedContent = JsonConvert.DeserializeObject<object>(responseData);
                if (parsedContent["status"] == "SUCCESS")
                {
                    // A missing field indexes to null, so ?? turns it into an empty string before
                    // conversion. The stored value is then "" rather than null.
                    string admin_customer_key = Convert.ToString(parsedContent["id"] ?? "");
                    string admin_api_key = Convert.ToString(parsedContent["apiKey"] ?? "");
                    string customer_token = Convert.ToString(parsedContent["token"] ?? "");
                    utils.updateConfig("admin_customer_key", admin_customer_key);
                    utils.updateConfig("admin_api_key", admin_api_key);
                    utils.updateConfig("customer_token", customer_token);
                    // Waits synchronously on create_local_admin through Result. The local admin is
                    // stored only after the three keys above.
                    return create_local_admin(email, password).Result;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            httpcontext.Response.WriteAsync("Error=" + error);
                            return false;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Function to get Customer key on the Sign in.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <param name="password">User Password</param>
        /// <returns>Response holding the Admin Customer Key</returns>
        public string get_customer_key(string email = "", string password = "")
        {
            // Fetches the customer's id, API key and token from the host with the given email and
            // password. When all three are already stored, it returns null with no remote call.
            // Otherwise it returns the raw reply body, or null on failure.
            logger.LogWrite(LogLevel.Admin, "Control in get_Customer_key()");
            string admin_customer_key = utils.getConfig("admin_customer_key");
            string admin_api_key = utils.getConfig("admin_api_key");
            string customer_token = utils.getConfig("customer_token");
            if (!string.IsNullOrEmpty(admin_customer_key) && !string.IsNullOrEmpty(admin_api_key) && !string.IsNullOrEmpty(customer_token))
            {
                logger.LogWrite(LogLevel.Admin, "return null()");
                return null;
            }
            logger.LogWrite(LogLevel.Admin, "calling API");
            var request = WebRequest.Create(utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/key");
            request.ContentType = "application/json";
            request.Headers.Add("charset", "UTF - 8");
            request.Headers.Add("Authorization", "Basic");
            request.Method = "POST";
            // Sets the process-wide allowed protocol versions. The setting affects every later
            // request made through the legacy WebRequest stack in this process, not only this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            // The request stream is opened and written outside the try block, so an exception
            // while connecting or writing reaches the caller uncaught.
            using (var streamWriter = new StreamWriter(request.GetRequestStream()))
            {
                string json = JsonConvert.SerializeObject(new
                {
                    email,
                    password,
                });
                streamWriter.Write(json);
                streamWriter.Flush();
                streamWriter.Close();
            }
            try
            {
                using (var streamReader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    string result = streamReader.ReadToEnd();

                    dynamic parsedContent = JsonConvert.DeserializeObject<object>(result);
                    // The status field is only logged. Whatever id, apiKey and token arrive are
                    // stored (empty strings when missing), and the raw body is returned.
                    logger.LogWrite(LogLevel.Admin, "The Response of GetCustomerKey is: " + parsedContent["status"]);
                    admin_customer_key = Convert.ToString(parsedContent["id"] ?? "");
                    admin_api_key = Convert.ToString(parsedContent["apiKey"] ?? "");
                    customer_token = Convert.ToString(parsedContent["token"] ?? "");
                    utils.updateConfig("admin_customer_key", admin_customer_key);
                    utils.updateConfig("admin_api_key", admin_api_key);
                    utils.updateConfig("customer_token", customer_token);
                    return result;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            logger.LogWrite(LogLevel.Admin, "The Response of GetCustomerKey is:Request_Error " + error + LogWriter.LogExceptionMessage(webEx));
                            httpcontext.Response.WriteAsync("Request_Error=" + error);
                            // When the host replies with an error body, the body is logged, echoed
                            // with a "Request_Error=" prefix, and null is returned.
                            return null;
                        }
                    }
                }
            }
            catch (Exception exceptionNew)
            {
                logger.LogWrite(LogLevel.Admin, "Caught an generic exception inGetCustomerkEy: " + LogWriter.LogExceptionMessage(exceptionNew));
            }
            return null;
        }
        /// <summary>
        /// Function to Setup the Admin.
        /// </summary>
        /// <param name="email">Admin Email</param>
        /// <param name="pswd">Password</param>
        /// <returns>True if Admin is Setup</returns>
        public async Task<bool> Check_Signup(string email, string pswd)
        {
            // Sets up the admin. When online, it tries to create a new remote customer and sign
            // in. If that path does not sign in, it falls back to fetching the customer key and
            // creating the local admin. When offline, it only creates the local admin and signs
            // in.
            if (String.IsNullOrEmpty(utils.getConfig("mo_saml_host_name")))
            {
                utils.updateConfig("mo_saml_host_name", "https://login.vendor.example");
            }
            // The connectivity result picks the branch: online uses the remote steps, offline
            // stores the admin locally only.
            if (utils.CheckForInternetConnection())
            {
                logger.LogWrite(LogLevel.Admin, "Internet Connection is fine");
                // check_customer_exist returns true for an existing customer, so this block runs
                // only when the host reported CUSTOMER_NOT_FOUND or returned an error body.
                if (!this.check_customer_exist(email).Result)
                {
                    logger.LogWrite(LogLevel.Admin, "The customer didn't exist");
                    if (create_customer(email, pswd))
                    {
                        try
                        {
                            var principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim("mo_saml_admin", email) },
                            "moAdmin"));

                            var authProperties = new AuthenticationProperties
                            {
                                ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                                IsPersistent = true,
                            };
                            await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                            return true;
                        }
                        catch (Exception ex)
                        {
                            // A sign-in failure is logged, and execution continues into the
                            // key-fetch path below.
                            logger.LogWrite(LogLevel.Admin, "Error in making Admin Session !!!!\n " + LogWriter.LogExceptionMessage(ex));
                        }
                    }
                }
                // A null key result ends setup with false before any local admin is written.
                if (this.get_customer_key(email, pswd) == null)
                {
                    logger.LogWrite(LogLevel.Admin, "getting customer key");
                    return false;
                }
                if (create_local_admin(email, pswd).Result)
                {
                    logger.LogWrite(LogLevel.Admin, "creating local admin");
                    try
                    {
                        logger.LogWrite(LogLevel.Admin, "inside try catch");
                        List<Claim> claims = new List<Claim> { new Claim("mo_saml_admin", email) };
                        // These log lines print the ToString of each object, which for these types
                        // is their type name rather than their contents.
                        logger.LogWrite(LogLevel.Admin, "claims:" + claims?.ToString());
                        var identity = new ClaimsIdentity(claims, "moAdmin");
                        logger.LogWrite(LogLevel.Admin, "identity:" + identity?.ToString());
                        var principal = new ClaimsPrincipal(identity);
                        logger.LogWrite(LogLevel.Admin, "principal:" + principal?.ToString());
                        var authProperties = new AuthenticationProperties
                        {
                            ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                            IsPersistent = true,
                        };
                        await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                        return true;
                    }
                    catch (Exception excepNew)
                    {
                        logger.LogWrite(LogLevel.Admin, "Error Caught on Setting Admin Session, with error message : " + LogWriter.LogExceptionMessage(excepNew));
                    }
                }
            }
            else
            {
                // The offline path stores the admin locally and signs in, without contacting the
                // remote host.
                if (create_local_admin(email, pswd).Result)
                {
                    logger.LogWrite(LogLevel.Admin, "inside checking local admin");
                    var principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim("mo_saml_admin", email) },
                            "moAdmin"));
                    var authProperties = new AuthenticationProperties
                    {
                        ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                        IsPersistent = true,
                    };
                    await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Function to send Info about User Registration
        /// </summary>
        /// <returns>True if Successful</returns>
        public bool registeration_request()
        {
            // Posts an installation notice to the contact-us endpoint. The query contains the
            // runtime description, the current UTC time and a trial expiry fourteen days later. It
            // returns true only when the reply contains "Query submitted".
            logger.LogWrite(LogLevel.Admin, "registration request");
            string URL = utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/contact-us";
            string username = utils.getConfig("userid");
            DateTime installationDate = DateTime.UtcNow;
            DateTime trialExpiryDate = installationDate.AddDays(14);
            string FrameworkDescription = RuntimeInformation.FrameworkDescription;

            string query = "[ASP.NET SAML Middleware v7.0.2 " + FrameworkDescription + " ] : Plugin Installed - Installation Date: " + installationDate.ToString() + " and have a expiry date of: " + trialExpiryDate.ToString();
            // The company field is the base URL from Utils, then a space, then this machine's DNS
            // host name when that name is non-empty.
            string url = Utils.baseurl(httpcontext) + " ";

            if (!string.IsNullOrEmpty(System.Net.Dns.GetHostName()))
            {
                url += System.Net.Dns.GetHostName();
            }
            string ccEmail = "aspnetsupport@vendor.example";

            string requestBody = JsonConvert.SerializeObject(new { company = url, email = username, query, ccEmail });
            WebRequest request = WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentLength = Encoding.UTF8.GetByteCount(requestBody);
            request.ContentType = "application/json; charset=UTF-8";
            string authHeader = "admin:admin";

            UTF8Encoding encoding = new UTF8Encoding();
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(encoding.GetBytes(authHeader)));
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(encoding.GetBytes(requestBody));
                }
                string responseObject = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (responseObject.Contains("Query submitted"))
                {
                    return true;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            httpcontext.Response.WriteAsync("Error=" + error);
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        ///  Function to Submit Support Request.
        /// </summary>
        /// <param name="email">Email of Admin</param>
        /// <param name="name">Name of Admin</param>
        /// <param name="query">Query</param>
        /// <returns>True if query is submitted succesfully</returns>
        public bool submit_support_request(string email, string name, string query)
        {
            // Sends a support query to the contact-us endpoint. The query text gets a prefix with
            // the product tag and runtime description, and the name is sent as firstName.
            string URL = utils.getConfig("mo_saml_host_name") + "/moas/rest/customer/contact-us";
            string FrameworkDescription = RuntimeInformation.FrameworkDescription;

            // The caller's query is prefixed in place, so the text sent always starts with the
            // bracketed product and runtime tag.
            query = "[ASP.NET SAML Middleware v7.0.2 " + FrameworkDescription + " ] :" + query;
            string url = Utils.baseurl(httpcontext) + " ";
            if (!string.IsNullOrEmpty(System.Net.Dns.GetHostName()))
            {
                url += System.Net.Dns.GetHostName();
            }
            string ccEmail = "aspnetsupport@vendor.example";

            string requestBody = JsonConvert.SerializeObject(new { firstName = name, company = url, email, query, ccEmail });
            WebRequest request = WebRequest.Create(URL);
            request.Method = "POST";
            request.ContentLength = Encoding.UTF8.GetByteCount(requestBody);
            request.ContentType = "application/json; charset=UTF-8";
            string authHeader = "admin:admin";

            UTF8Encoding encoding = new UTF8Encoding();
            request.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(encoding.GetBytes(authHeader)));
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(encoding.GetBytes(requestBody));
                }
                var responseData = new StreamReader(request.GetResponse().GetResponseStream(), Encoding.UTF8).ReadToEnd();
                if (responseData.Contains("Query submitted"))
                {
                    // The "submittedQuery" flag is set to "true" only when the host acknowledges
                    // with "Query submitted".
                    utils.updateConfig("submittedQuery", "true");
                    return true;
                }
            }
            catch (WebException webEx)
            {
                string error = "";
                if (webEx.Response != null)
                {
                    using (var errorResponse = (HttpWebResponse)webEx.Response)
                    {
                        using (var reader = new StreamReader(errorResponse.GetResponseStream()))
                        {
                            error = reader.ReadToEnd();
                            httpcontext.Response.WriteAsync("Error=" + error);
                            return false;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the same online steps as Check_Signup, but offline it writes a message to the
        /// response and returns false instead of creating a local admin. It continues past
        /// get_customer_key only when the key result is a non-empty string. If a newly created
        /// customer is signed in, the method returns early.
        /// </summary>
        public async Task<bool> DelayedRegistration(string email, string pswd)
        {
            if (String.IsNullOrEmpty(utils.getConfig("mo_saml_host_name")))
            {
                utils.updateConfig("mo_saml_host_name", "https://login.vendor.example");
            }
            if (utils.CheckForInternetConnection())
            {
                if (!this.check_customer_exist(email).Result)
                {
                    if (create_customer(email, pswd))
                    {
                        var principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim("mo_saml_admin", email) },
                            "moAdmin"));
                        var authProperties = new AuthenticationProperties
                        {
                            ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                            IsPersistent = true,
                        };
                        await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                        return true;
                    }
                }
                if (!string.IsNullOrEmpty(this.get_customer_key(email, pswd)))
                {
                    if (create_local_admin(email, pswd).Result)
                    {
                        var principal = new ClaimsPrincipal(new ClaimsIdentity(new List<Claim> { new Claim("mo_saml_admin", email) },
                            "moAdmin"));
                        var authProperties = new AuthenticationProperties
                        {
                            ExpiresUtc = DateTime.UtcNow.AddMinutes(20),
                            IsPersistent = true,
                        };
                        await httpcontext.SignInAsync("moAdmin", principal, authProperties);
                        return true;
                    }
                }
            }
            else
            {
                // Offline, no admin is stored; the message is written to the response and false is
                // returned.
                await httpcontext.Response.WriteAsync("No Internet connection. Please try again....");
                return false;
            }
            return false;
        }
    }
}
