/*
 * Adapter that routes the integration library's ISolritraLogger calls to the plugin log at the
 * matching level, and drops messages while PluginContext.Log is null.
 */
using SOLRITRA.Integration.Interfaces;

namespace Resto.Front.Api.Solritra
{
    public class SolritraLogger : ISolritraLogger
    {
        public void Info(string message)
        {
            PluginContext.Log?.Info(message);
        }

        public void Warn(string message)
        {
            PluginContext.Log?.Warn(message);
        }

        public void Error(string message)
        {
            PluginContext.Log?.Error(message);
        }
    }
}
