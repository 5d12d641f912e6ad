/*
 * Exercises the signed-in dashboard's forms through the test host, then checks the stored IdP
 * entries directly. IdP entries live as JSON in the appslist setting, and saveconfig.getAppConfig
 * reads one back. The tests pin the rules a change must keep: one IdP only, no save without
 * idpname, the binding and login-option flags, and which entity ID the metadata uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using melroNix.saml.Utility;
using Microsoft.AspNetCore.Http;
using Xunit;

namespace melroNix.saml.Tests
{
    /// <summary>
    /// The dashboard's forms and links through the example host: save the IdP and the SP settings, the SP
    /// metadata, and SSO login, which today ends at the trial check.
    /// </summary>
    public class DashboardTests : HostTest, IClassFixture<ExampleHost>
    {
        public DashboardTests(ExampleHost host) : base(host)
        {
        }

        private static Task<string> SaveIdp(HttpClient client, params string[] fields)
        {
            // option=saveidpconfig goes first; Form takes the rest as name, value pairs, so their
            // count must be even.
            return Body(client.PostAsync(Config, Form(new[] { "option", "saveidpconfig" }.Concat(fields).ToArray())));
        }

        private static Dictionary<string, string> App(string appid)
        {
            // Reads straight from the settings file through a throwaway context and a null
            // configuration; gives null for an unknown app.
            return saveconfig.getAppConfig(appid, new DefaultHttpContext(), null);
        }

        [Fact]
        public async Task Saving_the_idp_lists_it_and_a_later_save_updates_it()
        {
            HttpClient client = await Registered();

            string dashboard = await SaveIdp(client, "idpname", "okta", "idpconfig", "true", "idp_issuer", "https://idp.example.com", "ssourl", "https://idp.example.com/sso", "idp_cert", "", "loginbinding", "http-redirect");
            Assert.Contains("<li>okta", dashboard);
            Assert.Contains("RelayState=testconfig", dashboard);
            Assert.Equal("https://idp.example.com", App("okta")["idp_issuer"]);

            // A second save under the same idpname updates the existing entry instead of being
            // refused.
            await SaveIdp(client, "idpname", "okta", "ssourl", "https://idp.example.com/sso2");
            Assert.Equal("https://idp.example.com/sso2", App("okta")["ssourl"]);
            // The middleware strips option before the save, so it never reaches the entry.
            Assert.False(App("okta").ContainsKey("option"));
        }

        [Fact]
        public async Task Saving_the_sp_settings_changes_the_metadata()
        {
            HttpClient client = await Registered();

            string page = await Body(client.PostAsync(Config, Form("option", "savespconfig", "spissuer", "https://sp.example.com/", "acsurl", "https://sp.example.com/acs", "spslourl", "")));

            // savespconfig answers with a script redirect to the config page, not an HTTP
            // redirect.
            Assert.Contains("window.location.href='http://localhost/?ssoaction=config'", page);
            // No okta entry exists here, so the metadata takes its entityID from the saved
            // spissuer.
            Assert.Contains("entityID='https://sp.example.com/'", await Body(client.GetAsync("/?ssoaction=metadata&appid=okta")));
        }

        [Fact]
        public async Task Metadata_downloads_as_an_attachment_and_displays_the_sp_endpoints()
        {
            HttpClient client = await Registered();

            HttpResponseMessage download = await client.GetAsync(Config + "&option=downloadmetadata&appid=okta");
            Assert.Equal(("attachment", "sp-metadata.xml"), (download.Content.Headers.ContentDisposition.DispositionType, download.Content.Headers.ContentDisposition.FileName));
            Assert.Equal("application/xml", download.Content.Headers.ContentType.MediaType);

            string metadata = await Body(host.CreateClient().GetAsync("/?ssoaction=metadata&appid=okta"));
            Assert.Contains("entityID='http://localhost/'", metadata);
            Assert.Contains("Location='http://localhost/?ssoaction=acs'", metadata);
            Assert.Contains("Location='http://localhost/?ssoaction=logout'", metadata);
            Assert.True(DateTime.Parse(metadata.Split("validUntil='")[1].Split("'")[0]) > DateTime.UtcNow);
        }

        [Fact]
        public async Task Sso_login_answers_that_the_trial_has_expired()
        {
            HttpClient client = await Registered();
            await SaveIdp(client, "idpname", "okta", "idp_issuer", "https://idp.example.com", "ssourl", "https://idp.example.com/sso", "loginbinding", "http-redirect");

            // Every login attempt ends at the trial check here; with testconfig the message itself
            // is shown.
            Assert.Contains("Your trial has been expired", await Body(client.GetAsync("/?ssoaction=login&appid=okta&RelayState=testconfig")));
            // Without RelayState the failure redirect goes to the base URL the middleware filled
            // in; with /home it goes to /home.
            Assert.Contains("window.location.replace('http://localhost/?Error=Login_Failed", await Body(client.GetAsync("/?ssoaction=login&appid=okta")));
            Assert.Contains("window.location.replace('/home?Error=Login_Failed", await Body(client.GetAsync("/?ssoaction=login&appid=okta&RelayState=/home")));
        }

        [Fact]
        public async Task Only_the_first_idp_is_kept_and_a_save_without_a_name_changes_nothing()
        {
            HttpClient client = await Registered();
            await SaveIdp(client, "idp_issuer", "https://nameless.example.com");
            // A save without idpname stores nothing, so appslist is still absent and reads "".
            Assert.Equal("", new Utils(null).getConfig("appslist"));

            await SaveIdp(client, "idpname", "okta", "idp_issuer", "https://okta.example.com");
            // Once one IdP exists, a second one under another name is refused.
            Assert.Contains("App already configured", await SaveIdp(client, "idpname", "adfs", "idp_issuer", "https://adfs.example.com"));
            await SaveIdp(client, "idp_issuer", "https://nameless.example.com");

            // The first eight characters, {"okta":, show that okta is still the leading key; adfs
            // was never added.
            Assert.Equal("{\"okta\":", new Utils(null).getConfig("appslist").Substring(0, 8));
            Assert.Null(App("adfs"));
            Assert.Equal("https://okta.example.com", App("okta")["idp_issuer"]);
        }

        [Fact]
        public async Task Bindings_set_their_checked_flags_on_a_new_entry_and_on_an_update()
        {
            HttpClient client = await Registered();
            await SaveIdp(client, "idpname", "okta", "loginbinding", "http-post", "logoutbinding", "logout-http-redirect");
            // loginbinding marks its binding checked and clears the other one; logoutbinding does
            // the same for the logout pair, on a new entry and on an update alike.
            Assert.Equal(("", "checked"), (App("okta")["http-redirect"], App("okta")["http-post"]));
            Assert.Equal(("checked", ""), (App("okta")["logout-http-redirect"], App("okta")["logout-http-post"]));

            await SaveIdp(client, "idpname", "okta", "loginbinding", "http-redirect", "logoutbinding", "logout-http-post");
            Assert.Equal(("checked", ""), (App("okta")["http-redirect"], App("okta")["http-post"]));
            Assert.Equal(("", "checked"), (App("okta")["logout-http-redirect"], App("okta")["logout-http-post"]));
        }

        [Fact]
        public async Task The_idp_form_unsets_the_login_options_of_a_new_entry_and_of_an_update_unless_it_sends_them()
        {
            HttpClient client = await Registered();
            await SaveIdp(client, "idpname", "okta", "idpconfig", "true");
            // Sent without loginoptions, the form stores autoredirect as "".
            Assert.Equal("", App("okta")["autoredirect"]);

            // An empty appslist makes okta a new entry again; the empty stored value also keeps
            // any host value out.
            new Utils(null).updateConfig("appslist", "");
            await SaveIdp(client, "idpname", "okta", "idpconfig", "true", "loginoptions", "on");
            // With loginoptions sent and no autoredirect, a new entry gets no autoredirect key at
            // all.
            Assert.False(App("okta").ContainsKey("autoredirect"));

            // On an update with loginoptions, autoredirect follows the checkbox: sent gives
            // checked, absent gives "".
            await SaveIdp(client, "idpname", "okta", "loginoptions", "on", "autoredirect", "autoredirect");
            Assert.Equal("checked", App("okta")["autoredirect"]);
            await SaveIdp(client, "idpname", "okta", "loginoptions", "on");
            Assert.Equal("", App("okta")["autoredirect"]);
        }

        [Fact]
        public async Task The_metadata_entity_id_is_the_apps_own_then_the_saved_one_then_the_base_url()
        {
            HttpClient client = await Registered();
            await SaveIdp(client, "idpname", "okta");
            Assert.Contains("entityID='http://localhost/'", await Body(client.GetAsync("/?ssoaction=metadata&appid=okta")));

            new Utils(null).updateConfig("spissuer", "https://saved.example.com");
            // The app's own spissuer wins over the saved one, which in turn wins over the base URL
            // seen above.
            await SaveIdp(client, "idpname", "okta", "spissuer", "https://own.example.com");
            Assert.Contains("entityID='https://own.example.com'", await Body(client.GetAsync("/?ssoaction=metadata&appid=okta")));
        }
    }
}
