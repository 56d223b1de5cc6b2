/*
 * Keeps the integration's local state as BinaryFormatter files in machine-scoped isolated storage,
 * one file per item, each overwritten on every save. Reads that find no file return empty defaults
 * (empty string, Guid.Empty, new AppSecret or AppToken) instead of throwing. The client secret and
 * the token strings pass through DPAPI.ProtectDataAsBase64 on save and
 * DPAPI.UnprotectDataFromBase64 on load. StoredTypeBinder limits which types each read may
 * produce.
 */
using Solritra.Integration.Infrastructure;
using SOLRITRA.Integration.Interfaces;
using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SOLRITRA.Integration.BLL
{
    /// <inheritdoc cref="IDataStorageService"/>
    public class DataStorageService : IDataStorageService
    {
        /// <summary>
        /// File names inside the isolated store; saving an item replaces its whole file.
        /// </summary>
        private const string APP_SECRET_KEY_FILE_NAME = "solritra_secret.data";
        private const string APP_TOKEN_FILE_NAME = "solritra_token.data";
        private const string TERMINALS_LIST_FILE_NAME = "solritra_terminals.data";
        private const string CURRENT_TERMINAL_ID_FILE_NAME = "solritra_current_terminal_id.data";
        private const string CURRENT_USER_FILE_NAME = "solritra_current_user.data";

        /// <summary>
        /// Loads and unprotects the whole token file just to read the date; with no file it returns
        /// the date of a new AppToken.
        /// </summary>
        public DateTime GetTokenDateExpire()
        {
            return GetApplicationToken().DateExpire;
        }

        /// <summary>
        /// Only FileNotFoundException counts as "nothing saved"; other I/O or deserialization
        /// errors reach the caller.
        /// </summary>
        public string GetCurrentUsername()
        {
            try
            {
                return DeserializeFromFile<string>(CURRENT_USER_FILE_NAME);

            }
            catch (FileNotFoundException)
            {
                return "";
            }
        }

        public void SaveCurrentTerminalId(Guid Id)
        {
            SerializeToFile(Id, CURRENT_TERMINAL_ID_FILE_NAME);
        }

        public Guid GetCurrentTerminalId()
        {
            try
            {
                // Guid.Empty stands for "no terminal saved", the same value the terminal and
                // transaction services reject as an ID.
                return DeserializeFromFile<Guid>(CURRENT_TERMINAL_ID_FILE_NAME);
            }
            catch (FileNotFoundException)
            {
                return Guid.Empty;
            }
        }

        public IAppSecret GetApplicationSecret()
        {
            try
            {
                // The stored fields are in protected base64 form and are converted back before the
                // secret is returned.
                var localData = DeserializeFromFile<AppSecret>(APP_SECRET_KEY_FILE_NAME);
                localData.ClientId = DPAPI.UnprotectDataFromBase64(localData.ClientId);
                localData.ClientSecret = DPAPI.UnprotectDataFromBase64(localData.ClientSecret);

                return localData;
            }
            catch (FileNotFoundException)
            {
                return new AppSecret();
            }
        }

        public void SaveApplicationSecret(IAppSecret appSecret)
        {
            // A new object is built, so the caller's instance keeps its plain values; only
            // ClientId and ClientSecret are persisted.
            var protectedSecret = new AppSecret()
            {
                ClientId = DPAPI.ProtectDataAsBase64(appSecret.ClientId), ClientSecret = DPAPI.ProtectDataAsBase64(appSecret.ClientSecret)
            };

            SerializeToFile(protectedSecret, APP_SECRET_KEY_FILE_NAME);
        }

        internal IAppToken GetApplicationToken()
        {
            try
            {
                var localData = DeserializeFromFile<AppToken>(APP_TOKEN_FILE_NAME);
                localData.AccessToken = DPAPI.UnprotectDataFromBase64(localData.AccessToken);
                localData.RefreshToken = DPAPI.UnprotectDataFromBase64(localData.RefreshToken);

                return localData;
            }
            catch (FileNotFoundException)
            {
                return new AppToken();
            }
        }

        internal void SaveCurrentUsername(string name)
        {
            SerializeToFile(name, CURRENT_USER_FILE_NAME);
        }
       
        /// <summary>
        /// The stored copy holds protected AccessToken and RefreshToken while the caller's token
        /// stays unchanged; the other fields are copied as they are.
        /// </summary>
        internal void SaveApplicationToken(IAppToken token)
        {
            var protectedToken = new AppToken()
            {
                AccessToken = DPAPI.ProtectDataAsBase64(token.AccessToken),
                RefreshToken = DPAPI.ProtectDataAsBase64(token.RefreshToken),
                ExpiresIn = token.ExpiresIn,
                TokenType = token.TokenType,
                DateCreated = token.DateCreated,
                DateExpire = token.DateExpire
            };

            SerializeToFile(protectedToken, APP_TOKEN_FILE_NAME);
        }        

        /// <summary>
        /// FileMode.Create truncates an existing file, so each save fully replaces the previous
        /// value.
        /// </summary>
        private void SerializeToFile<T>(T obj, string filename)
        {
            var formatter = new BinaryFormatter();
            // The machine store is shared by all users of the machine for the same application
            // identity, not per user.
            using (var machineStore = IsolatedStorageFile.GetMachineStoreForDomain())
            using (var stream = new IsolatedStorageFileStream(filename
                 , FileMode.Create
                 , FileAccess.Write
                 , machineStore))
            {
                formatter.Serialize(stream, obj);
            }
        }

        private T DeserializeFromFile<T>(string filename)
        {
            // A new binder is made for each read, so the allowed types depend on the T being read.
            var formatter = new BinaryFormatter { Binder = new StoredTypeBinder(typeof(T)) };
            using (var machineStore = IsolatedStorageFile.GetMachineStoreForDomain())
            {
                using (var stream = new IsolatedStorageFileStream(filename, FileMode.Open, FileAccess.Read, machineStore))
                {
                    return (T)formatter.Deserialize(stream);
                }
            }
        }

        /// <summary>
        /// Restricts deserialization to the expected stored type and simple value types.
        /// </summary>
        private sealed class StoredTypeBinder : SerializationBinder
        {
            private readonly Type _expectedType;

            public StoredTypeBinder(Type expectedType)
            {
                _expectedType = expectedType;
            }

            /// <summary>
            /// A type passes only if it resolves and is T, a primitive, an enum, string, Guid,
            /// DateTime, or comes from T's assembly when that assembly is not the core library.
            /// Reading a string file, for example, gives T = string from the core library, so only
            /// the listed simple types pass. Any other type, or one that fails to resolve, throws
            /// SerializationException.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType($"{typeName}, {assemblyName}");

                bool allowed = type != null
                    && (type == _expectedType
                        || type.IsPrimitive
                        || type.IsEnum
                        || type == typeof(string)
                        || type == typeof(Guid)
                        || type == typeof(DateTime)
                        || (type.Assembly == _expectedType.Assembly && type.Assembly != typeof(object).Assembly));

                if (!allowed)
                {
                    throw new SerializationException($"Unexpected type in stored data: {typeName}");
                }

                return type;
            }
        }
    }
}
