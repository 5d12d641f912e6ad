/*
 * Unit-level checks of the settings store, the password hashing, the trial and the admin scheme
 * selector. HostTest clears saml.config first, so each test starts from no file.
 */
using System;
using System.Collections.Generic;
using melroNix.saml.CustomerDetails;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Xunit;

namespace melroNix.saml.Tests
{
    /// <summary>
    /// The rules the admin pages rest on: the settings store, the password hash, the trial and the
    /// scheme selector.
    /// </summary>
    public class RulesTests : HostTest, IClassFixture<ExampleHost>
    {
        public RulesTests(ExampleHost host) : base(host)
        {
        }

        [Fact]
        public void Settings_are_read_back_from_the_file_and_fall_back_to_the_host_configuration()
        {
            // The host configuration holds spissuer and enabledebuglogs; only spissuer will also
            // be in the file.
            IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                { "enabledebuglogs", "true" },
                { "spissuer", "from-host" },
            }).Build();
            Utils utils = new Utils(configuration);
            utils.updateConfig("spissuer", "first");
            // A second update rewrites the same entry instead of adding another.
            utils.updateConfig("spissuer", "saved");

            Assert.Equal("saved", new Utils(configuration).getConfig("spissuer"));
            Assert.Equal("true", new Utils(configuration).getConfig("enabledebuglogs"));
            // A key found in neither place reads as "", not null.
            Assert.Equal("", new Utils(configuration).getConfig("acsurl"));
        }

        [Fact]
        public void A_hashed_password_verifies_only_the_same_password()
        {
            string hash = new Customer(new DefaultHttpContext(), null).HashPassword("secret1");

            Assert.True(Customer.VerifyHashedPassword(hash, "secret1"));
            Assert.False(Customer.VerifyHashedPassword(hash, "secret2"));
            Assert.False(Customer.VerifyHashedPassword(null, "secret1"));
        }

        [Fact]
        public void The_trial_is_capped_at_the_end_of_2024_and_has_expired()
        {
            TrialLicense trial = new TrialLicense(null);
            // With no setting stored, the trial counts as expired and not verified.
            Assert.True(trial.isTrialLicenseExpired());
            Assert.False(LicenseController.isTrialLicenseVerified());

            trial.setExpiryDate();

            // The expiry never passes the cap given here, which is why the trial is still expired
            // after it is set.
            Assert.True(DateTime.Parse(trial.getExpirydate()) <= new DateTime(2024, 12, 31, 23, 59, 59));
            Assert.True(trial.isTrialLicenseExpired());
            // Setting the expiry also stores mo_saml_application_id, the key this check reads.
            Assert.True(LicenseController.isTrialLicenseVerified());
        }

        [Fact]
        public void The_admin_pages_use_the_admin_scheme_even_with_a_user_session_cookie()
        {
            // The selector of the policy scheme SSO_OR_Admin, as the host's service registration
            // configured it.
            var selector = host.Services.GetRequiredService<IOptionsMonitor<PolicySchemeOptions>>().Get("SSO_OR_Admin").ForwardDefaultSelector;
            // Builds a bare context with the query and, if one is given, a cookie of that name.
            HttpContext Request(string query, string cookie)
            {
                var context = new DefaultHttpContext();
                context.Request.QueryString = new QueryString(query);
                if (cookie != null)
                {
                    context.Request.Headers.Cookie = cookie + "=value";
                }
                return context;
            }

            // A config page selects moAdmin even though only the Cookies cookie is present.
            Assert.Equal("moAdmin", selector(Request("?ssoaction=config", ".AspNetCore.Cookies")));
            // Other actions select Cookies when that is the cookie sent, and moAdmin when the
            // admin cookie is sent.
            Assert.Equal("Cookies", selector(Request("?ssoaction=login", ".AspNetCore.Cookies")));
            Assert.Equal("moAdmin", selector(Request("?ssoaction=login", ".AspNetCore.moAdmin")));
        }
    }
}
