/*
 * Opens the plug-in's Service Menu dialog on a background host and drives it from a second task.
 * For each step, that task fills fields and clicks buttons on the dialog's own thread through
 * Invoke, then reads back the status line. It checks both what is shown and what
 * DataStorageService stored. Closing the dialog is what lets the host's command return.
 */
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
        /// <summary>
        /// Taking the fixture makes xUnit start the shared server and set the plug-in's settings
        /// before these tests run.
        /// </summary>
        public ServiceMenuTests(ApiFixture fixture)
        {
        }

        /// <summary>
        /// Runs the Service Menu button, which waits for the dialog; meanwhile another task finds the
        /// new dialog and, for each step, fills the named fields, clicks the button and waits for a
        /// sign-in to end; then it closes the dialog whatever failed. Each wait is bounded. Returns the
        /// status line after each step.
        /// </summary>
        private static string[] Drive(params (string button, (string name, string text)[] fields)[] steps)
        {
            // The forms already open are recorded so that the new dialog can be told apart from
            // them by set difference.
            var before = OpenForms();
            var service = Task.Run(() =>
            {
                using (var host = new PluginHost(new Front(new StringReader(""), new StringWriter())))
                {
                    // The call blocks until the dialog is closed, so it runs on its own task.
                    host.Execute("service");
                }
            });
            var driver = Task.Run(() =>
            {
                Form form = null;
                // The wait stops early if the service task ends, meaning no dialog appeared. A
                // created handle is required because Invoke needs one.
                SpinWait.SpinUntil(() => service.IsCompleted || (form = OpenForms().Except(before).FirstOrDefault(f => f.Name == "ServiceMenu" && f.IsHandleCreated)) != null, 30000);
                Assert.NotNull(form);
                try
                {
                    Control Find(string name) => form.Controls.Find(name, true).Single();
                    return steps.Select(step =>
                    {
                        // Controls may only be touched on the thread that owns them, so filling
                        // and clicking go through Invoke.
                        form.Invoke((Action)(() =>
                        {
                            foreach (var (name, text) in step.fields)
                            {
                                Find(name).Text = text;
                            }
                            ((Button)Find(step.button)).PerformClick();
                        }));

                        string status = null;
                        // The status is polled on the UI thread until it no longer reads "Signing
                        // in...", so a sign-in's outcome is captured rather than its progress
                        // text.
                        SpinWait.SpinUntil(() => (status = (string)form.Invoke((Func<string>)(() => Find("status").Text))) != "Signing in...", 30000);
                        return status;
                    }).ToArray();
                }
                finally
                {
                    // Closing in finally lets the service task end even when a step throws, so
                    // WaitAll below does not hang.
                    form.Invoke((Action)form.Close);
                }
            });
            Assert.True(Task.WaitAll(new Task[] { service, driver }, 120000), "The service menu did not close");
            return driver.Result;
        }

        /// <summary>
        /// The open forms; the dialog's thread may change the list while it is read.
        /// </summary>
        private static Form[] OpenForms()
        {
            while (true)
            {
                try
                {
                    // Enumerating Application.OpenForms throws InvalidOperationException if the
                    // dialog's thread changes the collection meanwhile, so the read is retried.
                    return Application.OpenForms.OfType<Form>().ToArray();
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        [Fact]
        public void SavesTheClientCredentialsSignsInAndShowsErrors()
        {
            var storage = Get<IDataStorageService>();
            // Saving an empty client ID still reports success, and the sign-in that follows then
            // fails on the missing client ID. The last step restores valid credentials.
            var statuses = Drive(
                ("save", new[] { ("clientId", ""), ("clientSecret", ClientSecret) }),
                ("signIn", new[] { ("username", UserName), ("password", Password) }),
                ("save", new[] { ("clientId", ClientId), ("clientSecret", ClientSecret) }));
            Assert.Equal(new[] { "Client ID and client secret saved", "Authorize error: ClientID not specified!", "Client ID and client secret saved" }, statuses);
            Assert.Equal(ClientId, storage.GetApplicationSecret().ClientId);
            Assert.Equal(ClientSecret, storage.GetApplicationSecret().ClientSecret);

            // Opened again: a second dialog's sign-in ends too.
            statuses = Drive(
                ("signIn", new[] { ("username", UserName), ("password", "wrong") }),
                ("signIn", new[] { ("username", UserName), ("password", Password) }));
            // The wrong password is expected to show the HTTP 401 status in the status line.
            Assert.Contains("401", statuses[0]);
            Assert.Equal($"Signed in, token expires: {storage.GetTokenDateExpire()}", statuses[1]);
            Assert.Equal(UserName, storage.GetCurrentUsername());
        }
    }
}
