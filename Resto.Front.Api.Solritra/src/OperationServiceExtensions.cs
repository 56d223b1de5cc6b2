/*
 * Extension method that authenticates the plugin user by a fixed PIN and returns the resulting
 * credentials, logging a warning before rethrowing when authentication fails.
 */
using System;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;

namespace Resto.Front.Api.Solritra
{
    internal static class OperationServiceExtensions
    {
        const string Pin = "PLUGIN_USER_PIN";
        public static ICredentials GetCredentials(this IOperationService operationService)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException("operationService");
            }

            try
            {
                return operationService.AuthenticateByPin(Pin);
            }
            catch (AuthenticationException)
            {
                PluginContext.Log.Warn("Cannot authenticate. Check pin for plugin user.");
                // Rethrown unchanged so callers still see the failure; the warning only adds a
                // hint to the log.
                throw;
            }
        }
    }
}
