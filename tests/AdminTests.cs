/*
 * Drives the admin flow end to end over the in-memory test host. The client follows redirects and
 * keeps cookies, so each body is the final page a browser would show. HostTest removes saml.config
 * first, so every test begins with no admin.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using melroNix.saml.LoadViews;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace melroNix.saml.Tests
{
    /// <summary>
    /// The admin's first steps through the example host: register, log in, log out, the dashboard.
    /// </summary>
    public class AdminTests : HostTest, IClassFixture<ExampleHost>
    {
        public AdminTests(ExampleHost host) : base(host)
        {
        }

        [Fact]
        public async Task Registering_the_first_admin_signs_in_starts_the_trial_and_shows_the_dashboard()
        {
            HttpClient client = host.CreateClient();
            // With no userid stored, the config page is the registration form.
            Assert.Contains("name=\"confirmPassword\"", await Body(client.GetAsync(Config)));

            string dashboard = await Body(client.PostAsync(Config, Form("option", "register", "email", "admin@example.com", "password", "secret1", "confirmPassword", "secret1")));

            Assert.Contains("id=\"adminemail\">admin@example.com", dashboard);
            // The trial shows as Expired straight after registration, as RulesTests also finds
            // after setExpiryDate.
            Assert.Contains("id=\"trialstate\">Expired", dashboard);
            // Registration records the trial in mo_saml_application_id, the key this check reads.
            Assert.True(LicenseController.isTrialLicenseVerified());
        }

        [Fact]
        public async Task Mismatched_passwords_give_the_password_error_and_register_nobody()
        {
            string page = await Body(host.CreateClient().PostAsync(Config, Form("option", "register", "email", "admin@example.com", "password", "secret1", "confirmPassword", "secret2")));

            Assert.Contains("PASSWORD_NOT_MATCH", page);
            // The mismatch returns before Check_Signup, so no userid is saved and getConfig gives
            // "".
            Assert.Equal("", new Utils(null).getConfig("userid"));
        }

        [Fact]
        public async Task Admin_logs_in_with_the_right_password_only()
        {
            await Registered();
            HttpClient client = host.CreateClient();
            // A fresh client has no admin cookie, so it gets the login form.
            Assert.Contains("value=\"login\"", await Body(client.GetAsync(Config)));
            Assert.Equal(new Utils(null).getConfig("password"), ViewDataModels.getAdminLoginModel(new DefaultHttpContext(), null).Password);

            Assert.Contains("WRONG_CREDENTIALS", await Body(client.PostAsync(Config, Form("option", "login", "email", "admin@example.com", "password", "wrong"))));
            // The right password signs in, and the redirect lands on the dashboard.
            Assert.Contains("id=\"adminemail\">admin@example.com", await Body(client.PostAsync(Config, Form("option", "login", "email", "admin@example.com", "password", "secret1"))));
        }

        [Fact]
        public async Task Logging_out_ends_the_admin_session()
        {
            HttpClient client = await Registered();

            // The logout redirect already shows the login form; the next request confirms the
            // session is gone.
            Assert.Contains("value=\"login\"", await Body(client.GetAsync(Config + "&option=logout")));
            Assert.DoesNotContain("adminemail", await Body(client.GetAsync(Config)));
        }

        [Fact]
        public async Task Dashboard_shows_the_trial_the_sp_endpoints_and_the_configured_apps()
        {
            HttpClient client = await Registered();
            Utils utils = new Utils(null);
            utils.updateConfig("spissuer", "https://sp.example.com/app");
            utils.updateConfig("acsurl", "https://sp.example.com/app/?ssoaction=acs");
            // appslist is a JSON object from app name to a JSON string, and the dashboard lists
            // its keys.
            utils.updateConfig("appslist", "{\"okta\":\"{}\"}");

            string dashboard = await Body(client.GetAsync(Config));

            Assert.Contains("id=\"expirydate\">" + new TrialLicense(null).getExpirydate(), dashboard);
            Assert.Contains("id=\"spentityid\">https://sp.example.com/app<", dashboard);
            Assert.Contains("id=\"acsurl\">https://sp.example.com/app/?ssoaction=acs<", dashboard);
            Assert.Contains("<li>okta", dashboard);
        }

        [Fact]
        public async Task Requests_for_other_actions_go_on_to_the_host()
        {
            // acs is not an action the middleware handles, and the example host maps no routes, so
            // the answer is 404.
            Assert.Equal(HttpStatusCode.NotFound, (await host.CreateClient().GetAsync("/?ssoaction=acs")).StatusCode);
        }
    }
}
