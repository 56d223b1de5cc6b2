using Newtonsoft.Json;
using Solritra.Integration.Infrastructure;
using SOLRITRA.Integration.Interfaces;
using System;
using System.Threading.Tasks;

namespace SOLRITRA.Integration.BLL
{
    /// <summary>
    /// Service for executing the Terminal API calls.
    /// </summary>
    public class TerminalService : BaseSolritraWebApiService, ITerminalService
    {
        private const string _terminalsApiUrl = "terminal/";

        public TerminalService(IApplicationSettings settings) : base(settings)
        {
        }

        /// <summary>
        /// Asynchronously gets the terminals list.
        /// </summary>
        /// <returns>List of terminals.</returns>
        public async Task<ITerminalsList> GetAsync()
        {
            return await GetRequestAsync<TerminalsList>(_terminalsApiUrl);
        }

        /// <summary>
        /// Asynchronously gets the terminal by specified ID.
        /// </summary>
        /// <param name="id">The terminal identifier.</param>
        /// <returns>The terminal model.</returns>
        public async Task<IRetrievedTerminal> GetAsync(Guid id)
        {
            // The empty-GUID check stops a request to the bare list URL, which would come back as
            // a list and not as one terminal.
            if (id == Guid.Empty)
            {
                throw new InvalidOperationException("Terminal ID cannot be empty!");
            }

            string requestUrl = $"{_terminalsApiUrl}{id.ToString()}";

            return await GetRequestAsync<RetrievedTerminal>(requestUrl);
        }

        /// <summary>
        /// Asynchronously reports the terminal zero or x by specified ID.
        /// </summary>
        /// <param name="id">The terminal identifier.</param>
        /// <param name="reportType">The report type.</param>
        /// <returns>An awaitable Task.</returns>
        public async Task ReportAsync(Guid id, SolritraReportType reportType)
        {
            if (id == Guid.Empty)
            {
                throw new InvalidOperationException("Terminal ID cannot be empty!");
            }

            // The report type goes into the path as its enum name.
            string requestUrl = $"{_terminalsApiUrl}{id.ToString()}/report/{reportType}";

            await CreateEmptyRequestAsync(requestUrl);
        }
    }
}
