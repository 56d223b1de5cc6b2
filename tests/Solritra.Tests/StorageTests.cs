/*
 * Checks that DataStorageService keeps its values in the machine-scoped isolated store of its own
 * assembly, not in instances. Values written through one instance are read back through another.
 * ClearStorage deletes the plug-in's files there, and other test classes call it to reset stored
 * secrets, tokens and terminal.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Security.Policy;
using Resto.Front.Api.Solritra;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Solritra.Tests
{
    public class StorageTests
    {
        /// <summary>
        /// Empties the machine store that DataStorageService writes to: the one of its assembly.
        /// </summary>
        internal static void ClearStorage()
        {
            // Machine, domain and assembly scope, with the current domain's URL evidence and
            // DataStorageService's assembly URL, select the same store that class writes to.
            var scope = IsolatedStorageScope.Machine | IsolatedStorageScope.Domain | IsolatedStorageScope.Assembly;
            using (var store = IsolatedStorageFile.GetStore(scope, AppDomain.CurrentDomain.Evidence.OfType<Url>().First(),
                typeof(DataStorageService).Assembly.Evidence.OfType<Url>().First()))
            {
                // Only files matching solritra_* are deleted, leaving any others in the store
                // alone.
                foreach (var file in store.GetFileNames("solritra_*"))
                {
                    store.DeleteFile(file);
                }
            }
        }

        [Fact]
        public void StoredValuesAreSharedAcrossInstances()
        {
            var terminalId = Guid.NewGuid();
            SolritraServiceConfiguration.GetService<IDataStorageService>()
                .SaveApplicationSecret(new AppSecret { ClientId = "client", ClientSecret = "secret" });
            SolritraServiceConfiguration.GetService<IDataStorageService>().SaveCurrentTerminalId(terminalId);
            new DataStorageService().SaveCurrentUsername("anna");

            var storage = SolritraServiceConfiguration.GetService<IDataStorageService>();
            Assert.Equal("client", storage.GetApplicationSecret().ClientId);
            Assert.Equal("secret", storage.GetApplicationSecret().ClientSecret);
            Assert.Equal(terminalId, storage.GetCurrentTerminalId());
            Assert.Equal("anna", storage.GetCurrentUsername());
        }

        [Fact]
        public void MissingFilesGiveEmptyValues()
        {
            // After clearing, each getter falls back to an empty value: a null client ID,
            // Guid.Empty, an empty username and DateTime.MinValue.
            ClearStorage();
            var storage = SolritraServiceConfiguration.GetService<IDataStorageService>();

            Assert.Null(storage.GetApplicationSecret().ClientId);
            Assert.Equal(Guid.Empty, storage.GetCurrentTerminalId());
            Assert.Equal("", storage.GetCurrentUsername());
            Assert.Equal(DateTime.MinValue, storage.GetTokenDateExpire());
        }
    }
}
