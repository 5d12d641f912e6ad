extern alias stub;
using System;
using System.Net;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace melroNix.saml.Tests
{
    /// <summary>
    /// The example host, with the vendor host pointed at a loopback port where nothing listens
    /// (so the module works offline) unless a test names another.
    /// </summary>
    public class ExampleHost : WebApplicationFactory<Program>
    {
        public string VendorHost = "http://127.0.0.1:9";

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("mo_saml_host_name", VendorHost);
        }
    }

    /// <summary>
    /// The example host with the vendor's account service stand-in (stubs/) up on a loopback port.
    /// </summary>
    public class OnlineHost : ExampleHost
    {
        private readonly WebApplicationFactory<stub::Program> vendor = new WebApplicationFactory<stub::Program>();

        public OnlineHost()
        {
            vendor.UseKestrel(options => options.Listen(IPAddress.Loopback, 0));
            vendor.StartServer();
            VendorHost = vendor.ClientOptions.BaseAddress.ToString().TrimEnd('/');
        }

        protected override void Dispose(bool disposing)
        {
            vendor.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Each test starts with no settings file.
    /// </summary>
    public abstract class HostTest
    {
        protected readonly ExampleHost host;
        protected const string Config = "/?ssoaction=config";

        protected HostTest(ExampleHost host)
        {
            this.host = host;
            File.Delete(Path.Combine(Directory.GetCurrentDirectory(), "saml.config"));
        }

        protected static FormUrlEncodedContent Form(params string[] pairs)
        {
            var fields = new System.Collections.Generic.Dictionary<string, string>();
            for (int i = 0; i < pairs.Length; i += 2)
            {
                fields[pairs[i]] = pairs[i + 1];
            }
            return new FormUrlEncodedContent(fields);
        }

        protected static async Task<string> Body(Task<HttpResponseMessage> response)
        {
            return await (await response).Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Registers the admin and returns the client that is signed in as it.
        /// </summary>
        protected async Task<HttpClient> Registered(string email = "admin@example.com", string password = "secret1")
        {
            HttpClient client = host.CreateClient();
            Assert.Contains("id=\"adminemail\">" + email, await Body(client.PostAsync(Config, Form("option", "register", "email", email, "password", password, "confirmPassword", password))));
            return client;
        }
    }
}
