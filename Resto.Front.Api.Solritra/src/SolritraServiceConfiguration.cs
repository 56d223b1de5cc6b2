/*
 * Static Ninject container that wires the plugin's services: application settings built from the
 * project settings, plus transient bindings for the payment processor interface and the
 * transaction, terminal, authorization, data storage and logger services. The static constructor
 * builds the container once, on first use of the class, and GetService then resolves any requested
 * type from it.
 */
using Ninject;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using SOLRITRA.Integration.ServiceMenu;

namespace Resto.Front.Api.Solritra
{
    public static class SolritraServiceConfiguration
    {
        private static readonly IKernel _container;

        static SolritraServiceConfiguration()
        {
            _container = new StandardKernel();

            // ToMethod with no scope makes Ninject call GetApplicationSettings on every
            // resolution, so each newly resolved service reads the current values from
            // Properties.Settings.Default.
            _container.Bind<IApplicationSettings>().ToMethod(ctx => GetApplicationSettings());
            // Transient scope gives a new instance on every GetService call; the plugin resolves
            // each service once and keeps that instance.
            _container.Bind<IExternalPaymentProcessor>().To<SolritraPaymentProcessor>().InTransientScope();

            _container.Bind<ITransactionService>().To<TransactionService>().InTransientScope();
            _container.Bind<ITerminalService>().To<TerminalService>().InTransientScope();
            _container.Bind<IAuthorizationService>().To<AuthorizationService>().InTransientScope();
            _container.Bind<IDataStorageService>().To<DataStorageService>().InTransientScope();
            _container.Bind<ISolritraLogger>().To<SolritraLogger>().InTransientScope();
        }

        /// <summary>
        /// SolritraPaymentProcessor is requested as a concrete type, which Ninject resolves through its
        /// implicit self-binding, not through the IExternalPaymentProcessor binding.
        /// </summary>
        public static T GetService<T>() where T : class => _container?.Get<T>();

        private static IApplicationSettings GetApplicationSettings()
        {
            return new ApplicationSettings()
            {
                Host = Properties.Settings.Default.Host,
                ApiAuthHost = Properties.Settings.Default.ApiAuthHost,
                ApiAuthRedirectUri = Properties.Settings.Default.ApiAuthRedirectUri,
                Currency = Properties.Settings.Default.Currency,
                PrintTickets = Properties.Settings.Default.PrintTickets,
                TicketTimeout = Properties.Settings.Default.TicketTimeout
            };
        }
    }
}
