/*
 * Runs one in-process SolritraApiServer on a free loopback port with one registered client and one
 * user, then points the plug-in's host and sign-in settings at it. Services reached through Get
 * then talk only to that server. SignIn must run before any call that needs a token. Run blocks on
 * the services' tasks so that the tests stay synchronous.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Resto.Front.Api.Solritra;
using Resto.Front.Api.Solritra.Properties;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using SolritraApi;
using Xunit;

namespace Solritra.Tests
{
    /// <summary>
    /// The SOLRITRA stand-in, in-process on a free loopback port, with the plug-in's settings pointed
    /// at it.
    /// </summary>
    public class ApiFixture : IDisposable
    {
        public const string UserName = "cashier", Password = "cashier-pass", ClientId = "pos-client", ClientSecret = "pos-secret";

        public SolritraApiServer Api { get; } = new SolritraApiServer();

        public ApiFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Api.Prefix = $"http://localhost:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            Api.Clients[ClientId] = ClientSecret;
            Api.Users[UserName] = Password;
            Api.Start();

            // Settings.Default is one process-wide object, so every test in the collection sees
            // these values.
            Settings.Default["Host"] = Api.Prefix;
            Settings.Default["ApiAuthHost"] = Api.Prefix;
            Settings.Default["ApiAuthRedirectUri"] = Api.Prefix + "signed-in";
        }

        public static T Get<T>() where T : class => SolritraServiceConfiguration.GetService<T>();

        /// <summary>
        /// Stores the client credentials and signs the stand-in's user in; returns the token expiry.
        /// </summary>
        public DateTime SignIn(string clientId = ClientId)
        {
            Get<IDataStorageService>().SaveApplicationSecret(new AppSecret { ClientId = clientId, ClientSecret = ClientSecret });
            return Run(() => Get<IAuthorizationService>().Authorize(UserName, Password));
        }

        /// <summary>
        /// GetResult rethrows the task's own exception rather than an AggregateException, so tests
        /// can assert on types such as HttpRequestException.
        /// </summary>
        public static T Run<T>(Func<Task<T>> call) => call().GetAwaiter().GetResult();

        public static void Run(Func<Task> call) => call().GetAwaiter().GetResult();

        /// <summary>
        /// The number becomes the GUID's last hex digit, so only 0 to 9 parse. For example, 2 gives
        /// a GUID ending in 9c02.
        /// </summary>
        public static Guid TerminalId(int number) => Guid.Parse($"0b6a7c2e-1f0e-4c55-9a51-3f7d1e2a9c0{number}");

        public void Dispose()
        {
            Api.Dispose();
        }
    }

    /// <summary>
    /// xUnit builds one ApiFixture for every class marked [Collection("api")] and disposes of it
    /// after the last of them.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture>
    {
    }
}
