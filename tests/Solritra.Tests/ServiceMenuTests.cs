using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using FrontHost;
using Resto.Front.Api;
using SOLRITRA.Integration.Interfaces;
using Xunit;
using static Solritra.Tests.ApiFixture;

namespace Solritra.Tests
{
    [Collection("api")]
    public class ServiceMenuTests
    {
        public ServiceMenuTests(ApiFixture fixture)
        {
        }

        /// <summary>
        /// Runs the Service Menu button, which waits for the dialog; meanwhile another task finds the
        /// dialog, fills each named field, clicks the button, waits for the sign-in to end (30 s at most), and closes
        /// the dialog. Returns the status line.
        /// </summary>
        private static string Drive(string button, params (string name, string text)[] fields)
        {
            var driver = Task.Run(() =>
            {
                Form form = null;
                SpinWait.SpinUntil(() => (form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Name == "ServiceMenu" && f.IsHandleCreated)) != null, 30000);

                Control Find(string name) => form.Controls.Find(name, true).Single();
                form.Invoke((Action)(() =>
                {
                    foreach (var (name, text) in fields)
                    {
                        Find(name).Text = text;
                    }
                    ((Button)Find(button)).PerformClick();
                }));

                string status = null;
                SpinWait.SpinUntil(() => (status = (string)form.Invoke((Func<string>)(() => Find("status").Text))) != "Signing in...", 30000);
                form.Invoke((Action)form.Close);
                return status;
            });
            using (var host = new PluginHost(new Front(new StringReader(""), new StringWriter())))
            {
                host.Execute("service");
            }
            return driver.Result;
        }

        [Fact]
        public void SavesTheClientCredentialsSignsInAndShowsErrors()
        {
            var storage = Get<IDataStorageService>();
            Assert.Equal("Client ID and client secret saved", Drive("save", ("clientId", ""), ("clientSecret", ClientSecret)));
            Assert.Equal("Authorize error: ClientID not specified!", Drive("signIn", ("username", UserName), ("password", Password)));

            Drive("save", ("clientId", ClientId), ("clientSecret", ClientSecret));
            Assert.Equal(ClientId, storage.GetApplicationSecret().ClientId);
            Assert.Equal(ClientSecret, storage.GetApplicationSecret().ClientSecret);

            Assert.Contains("401", Drive("signIn", ("username", UserName), ("password", "wrong")));
            var status = Drive("signIn", ("username", UserName), ("password", Password));
            Assert.Equal($"Signed in, token expires: {storage.GetTokenDateExpire()}", status);
            Assert.Equal(UserName, storage.GetCurrentUsername());
        }
    }
}
