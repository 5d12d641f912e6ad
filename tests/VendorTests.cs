/*
 * Drives the admin configuration endpoint with HTTP clients from the OnlineHost fixture, then
 * checks the result on two sides: settings read back through Utils.getConfig, and the records kept
 * in the stub-aliased Vendor type's static Customers dictionary and Queries list. Each test posts
 * form fields naming an option such as register, support, login or delayedregistration. Vendor
 * records are static, so what one test adds stays visible to the others.
 */
extern alias stub;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using melroNix.saml.CustomerDetails;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Http;
using Xunit;
using Vendor = stub::Vendor;

namespace melroNix.saml.Tests
{
    /// <summary>
    /// The admin pages that talk with the vendor's account service, here its stand-in: online registration,
    /// the install notice, the support query and later registration.
    /// </summary>
    public class VendorTests : HostTest, IClassFixture<OnlineHost>
    {
        public VendorTests(OnlineHost host) : base(host)
        {
        }

        /// <summary>
        /// True when any recorded query has exactly this email and query text containing the given
        /// text as a substring, so "Plugin Installed" also matches a longer message.
        /// </summary>
        private static bool Received(string email, string text)
        {
            return Vendor.Queries.Any(query => query["email"] == email && query["query"].Contains(text));
        }

        [Fact]
        public async Task A_new_admin_registers_a_new_vendor_customer_and_sends_the_install_notice()
        {
            await Registered("new@example.com", "sécret1");

            Vendor.Customer customer = Vendor.Customers["new@example.com"];
            // The key and token the vendor assigned must be the ones saved in the plugin settings.
            Assert.Equal(customer.id, new Utils(null).getConfig("admin_customer_key"));
            Assert.Equal(customer.token, new Utils(null).getConfig("customer_token"));
            // The vendor keeps the password unchanged, including its accented character.
            Assert.Equal("sécret1", customer.password);
            Assert.True(Received("new@example.com", "Plugin Installed"));
        }

        [Fact]
        public async Task An_existing_vendor_customer_registers_with_its_own_password_only()
        {
            // Seeds an existing vendor account so that registering must sign in to it rather than
            // create a new one.
            Vendor.Customers["known@example.com"] = new Vendor.Customer("known@example.com", "secret1", "4711", "api-key", "token");

            string page = await Body(host.CreateClient().PostAsync(Config, Form("option", "register", "email", "known@example.com", "password", "wrong", "confirmPassword", "wrong")));
            // A wrong password yields an error body, and userid stays empty.
            Assert.StartsWith("Request_Error=", page);
            Assert.Equal("", new Utils(null).getConfig("userid"));

            await Registered("known@example.com", "secret1");
            // The existing account's id "4711" is adopted instead of a newly issued key.
            Assert.Equal("4711", new Utils(null).getConfig("admin_customer_key"));
        }

        [Fact]
        public async Task A_support_query_reaches_the_vendor_and_the_dashboard_comes_back()
        {
            HttpClient client = await Registered("support@example.com");

            string dashboard = await Body(client.PostAsync(Config, Form("option", "support", "email", "support@example.com", "name", "Zoë", "query", "How do I add an IdP?")));

            Assert.Contains("id=\"adminemail\">support@example.com", dashboard);
            Assert.True(Received("support@example.com", "How do I add an IdP?"));
        }

        [Fact]
        public async Task An_admin_registered_offline_registers_with_the_vendor_later()
        {
            Utils utils = new Utils(null);
            utils.updateConfig("userid", "offline@example.com");
            // Stores a hashed password as an offline registration would, so the login below offers
            // delayed registration.
            utils.updateConfig("password", new Customer(new DefaultHttpContext(), null).HashPassword("secret1"));
            HttpClient client = host.CreateClient();
            Assert.Contains("value=\"delayedregistration\"", await Body(client.PostAsync(Config, Form("option", "login", "email", "offline@example.com", "password", "secret1"))));

            string dashboard = await Body(client.PostAsync(Config, Form("option", "delayedregistration", "email", "offline@example.com", "password", "secret1")));

            // Once registered, the page no longer offers delayed registration.
            Assert.DoesNotContain("delayedregistration", dashboard);
            Assert.True(utils.is_customer_registered());
            Assert.True(Vendor.Customers.ContainsKey("offline@example.com"));
        }
    }
}
