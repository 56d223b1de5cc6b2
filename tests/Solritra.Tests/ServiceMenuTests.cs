using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Resto.Front.Api.Solritra;
using SOLRITRA.Integration.Interfaces;
using SOLRITRA.Integration.ServiceMenu;
using Xunit;

namespace Solritra.Tests
{
    public class ServiceMenuTests
    {
        /// <summary>
        /// Runs show, which opens the service menu and waits for it; meanwhile another task finds the
        /// dialog, fills each named text box, clicks the button, waits for the status line to settle,
        /// and closes the dialog. Returns the status line.
        /// </summary>
        internal static string Drive(Action show, string button, params (string name, string text)[] fields)
        {
            var driver = Task.Run(() =>
            {
                Form form;
                while ((form = Application.OpenForms.OfType<Form>().FirstOrDefault(f => f.Name == "ServiceMenu" && f.IsHandleCreated)) == null)
                {
                    Thread.Sleep(50);
                }

                Control Find(string name) => form.Controls.Find(name, true).Single();
                form.Invoke((Action)(() =>
                {
                    foreach (var (name, text) in fields)
                    {
                        Find(name).Text = text;
                    }
                    ((Button)Find(button)).PerformClick();
                }));

                string status;
                while ((status = (string)form.Invoke((Func<string>)(() => Find("status").Text))) == "Signing in...")
                {
                    Thread.Sleep(50);
                }
                form.Invoke((Action)form.Close);
                return status;
            });
            show();
            return driver.Result;
        }

        [Fact]
        public void SavesTheClientIdAndSecretTypedIn()
        {
            var storage = SolritraServiceConfiguration.GetService<IDataStorageService>();
            using (var menu = new ServiceMenuViewManager())
            {
                var status = Drive(() => menu.ShowServiceMenu(storage, SolritraServiceConfiguration.GetService<IAuthorizationService>(),
                    SolritraServiceConfiguration.GetService<ISolritraLogger>()), "save", ("clientId", "typed-id"), ("clientSecret", "typed-secret"));

                Assert.Equal("Client ID and client secret saved", status);
            }
            Assert.Equal("typed-id", storage.GetApplicationSecret().ClientId);
            Assert.Equal("typed-secret", storage.GetApplicationSecret().ClientSecret);
        }
    }
}
