/*
 * Front plugin that registers the SOLRITRA payment processor, adds integration buttons for
 * reports, the service menu and terminal selection, and requests a Z-report on the terminal when
 * the cafe session closes. Services are resolved from SolritraServiceConfiguration in the
 * constructor, and every registration and subscription goes into one CompositeDisposable so that
 * Dispose tears them all down together. If registration fails, the constructor stops early and no
 * buttons or session handler exist. The current terminal id lives on the processor: the chooser
 * sets it and the report actions read it, and each terminal call blocks on its async result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using Ninject;
using Resto.Front.Api.Attributes;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.UI;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using SOLRITRA.Integration.ServiceMenu;

namespace Resto.Front.Api.Solritra
{
    [PluginLicenseModuleId(21035718)]
    public class SolritraPaymentPlugin : IFrontPlugin
    {
        private readonly CompositeDisposable subscriptions;
        private readonly IAuthorizationService _authorizationService;
        private readonly IDataStorageService _dataStorageService;
        private readonly ITerminalService _terminalService;
        private readonly ISolritraLogger _solritraLogger;
        /// <summary>
        /// Shared state between handlers: its TerminalId is the current terminal used by both
        /// report paths.
        /// </summary>
        private readonly SolritraPaymentProcessor _paymentSystem;

        public SolritraPaymentPlugin()
        {
            _dataStorageService = SolritraServiceConfiguration.GetService<IDataStorageService>();
            _authorizationService = SolritraServiceConfiguration.GetService<IAuthorizationService>();
            _terminalService = SolritraServiceConfiguration.GetService<ITerminalService>();
            _solritraLogger = SolritraServiceConfiguration.GetService<ISolritraLogger>();
            _paymentSystem = SolritraServiceConfiguration.GetService<SolritraPaymentProcessor>();

            // The processor is added before registration so that it is still disposed when
            // registration fails and the constructor returns early.
            subscriptions = new CompositeDisposable {_paymentSystem};

            try
            {
                // The handle returned by registration is kept so that Dispose releases it together
                // with the rest.
                subscriptions.Add(PluginContext.Operations.RegisterPaymentSystem(_paymentSystem, false));
            }
            catch (LicenseRestrictionException ex)
            {
                PluginContext.Log.Warn(ex.Message);
                // Returning here leaves the plugin loaded but with no buttons and no
                // session-closing handler.
                return;
            }
            catch (PaymentSystemRegistrationException ex)
            {
                PluginContext.Log.WarnFormat("Payment system '" + _paymentSystem.PaymentSystemKey + "': '" + _paymentSystem.PaymentSystemName + "' wasn't registered. Reason: " + ex.Message);
                return;
            }

            PluginContext.Log.InfoFormat("Payment system " + _paymentSystem.PaymentSystemKey + ": " + _paymentSystem.PaymentSystemName + " was successfully registered on server.");

            AddButton("SOLRITRA: Reports", ShowReportsMenu);
            AddButton("SOLRITRA: Service Menu", ShowServiceMenu);
            AddButton("SOLRITRA: Select Terminal", ShowTerminalChooser);

            subscriptions.Add(PluginContext.Notifications.SubscribeOnCafeSessionClosing(InitiateReportOnTerminal));
        }

        /// <summary>
        /// Failure to add one button is logged and swallowed, so the remaining buttons are still
        /// added.
        /// </summary>
        private void AddButton(string Name, Action<IViewManager, IReceiptPrinter> action)
        {
            try
            {
                subscriptions.Add(PluginContext.Integration.AddButton(Name, action));
            }
            catch (Exception ex)
            {
                PluginContext.Log.WarnFormat($"Error adding button ({Name}): {ex.Message}");
            }
        }

        public void Dispose()
        {
            // Disposes the registration, the buttons, the shift-closing subscription and the processor together.
            subscriptions?.Dispose();
            PluginContext.Log.Info("Plugin disposed");
        }

        private void ShowReportsMenu(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            PluginContext.Log.Info("SOLRITRA Report Menu init...");

            var selectList = new List<string>
            {
                "X-REPORT",
                "Z-REPORT",
                "END OF DAY REPORT"
            };

            // The returned index maps to the list positions above; any index outside 0 to 2 falls
            // to the default case, and no report is requested.
            int selected = viewManager.ShowChooserPopup("Initiate a report on a terminal", selectList);

            SolritraReportType reportType;

            switch (selected)
            {
                case 0:
                    reportType = SolritraReportType.XReport;
                    viewManager.ChangeProgressBarMessage("Printing X-REPORT...");
                    break;
                case 1:
                    reportType = SolritraReportType.ZReport;
                    viewManager.ChangeProgressBarMessage("Printing Z-REPORT...");
                    break;
                case 2:
                    reportType = SolritraReportType.EndOfDayReport;
                    viewManager.ChangeProgressBarMessage("Printing END OF DAY REPORT...");
                    break;
                default:
                    PluginContext.Log.Info("No report selected!");
                    return;
            }

            try
            {
                PluginContext.Log.Info($"Printing {reportType}...");
                // Blocks the button callback until the terminal call completes; errors are only
                // logged, never shown to the user.
                _terminalService.ReportAsync(_paymentSystem.TerminalId, reportType)
                    .GetAwaiter().GetResult();
                PluginContext.Log.Info("Report printing completed!");
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error(ex.Message);
            }            
        }

        private void ShowTerminalChooser(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            ITerminalsList terminalsList;

            try
            {
                terminalsList = _terminalService.GetAsync().GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                viewManager.ShowErrorPopup("Terminals list cannot be retrieved from server");
                PluginContext.Log.Error($"Terminals list cannot be retrieved from server: {ex.Message}");
                return;
            }
            
            // The null-conditional chain yields null when the response, Embedded or Terminals is
            // missing, and null entries are dropped. An empty list gives an empty array, not null,
            // so it still reaches the chooser.
            var terminalSelection = terminalsList?
                .Embedded?.Terminals?
                .Where(x => x != null)
                .Select(s => new
                {
                    s.Id,
                    s.PosId,
                    s.Manufacturer,
                    Name = $"{s.Name}, serial - {s.SerialNumber} ({s.Manufacturer})"
                }).ToArray();

            if (terminalSelection == null)
            {
                viewManager.ShowErrorPopup("Terminals list cannot be retrieved from server");
                PluginContext.Log.Error("Terminals list cannot be retrieved from server: empty response");
                return;
            }

            // The first entry is preselected, and the returned index points straight into
            // terminalSelection because both use the same order.
            int numChoice = viewManager.ShowChooserPopup("Choose current terminal", terminalSelection.Select(s => s.Name).ToArray(), 0);

            if (numChoice > -1)
            {
                var selectedItem = terminalSelection[numChoice];

                // The id is saved through the storage service and also set on the processor, so
                // the new choice is stored and takes effect at once.
                _dataStorageService.SaveCurrentTerminalId(selectedItem.Id);
                _paymentSystem.TerminalId = selectedItem.Id;

                PluginContext.Log.Info(
                    $"Current terminal has been set: {selectedItem.Name}, PosId {selectedItem.PosId}, Id {selectedItem.Id}, Manufacturer {selectedItem.Manufacturer}");
            }
        }       
        private void ShowServiceMenu(IViewManager viewManager, IReceiptPrinter receiptPrinter)
        {
            try
            {
                viewManager.ChangeProgressBarMessage("Loading Service Menu...");
                // The using block disposes the service menu view manager whether ShowServiceMenu
                // returns or throws.
                using (ServiceMenuViewManager serviceMenu = new ServiceMenuViewManager())
                {
                    serviceMenu.ShowServiceMenu(_dataStorageService, _authorizationService, _solritraLogger);
                }
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"[ShowServiceMenu]: {ex.Message}");
            }
        }

        /// Создание Z-отчета при закрытии кассовой смены
        private void InitiateReportOnTerminal(IReceiptPrinter receiptPrinter, IViewManager viewManager)
        {
            PluginContext.Log.Info("Report initiating on terminal was started");

            // Guid.Empty is treated as "no terminal chosen": the session close then goes on
            // without a report, and only a warning is logged.
            var terminalId = _paymentSystem.TerminalId;
            if (terminalId == Guid.Empty)
            {
                PluginContext.Log.Warn("Report initiating on terminal cancelled because the current terminal has not been set");
                return;
            }

            try
            {
                PluginContext.Log.Info($"Sending request for report initiating on terminal {terminalId}");

                _terminalService.ReportAsync(terminalId, SolritraReportType.ZReport)
                    .GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                // The operator sees an error message as well as the log entry; the exception is
                // not passed back to the host.
                PluginContext.Operations.AddErrorMessage("An error has occured while report initiating on terminal", "SOLRITRA");
                PluginContext.Log.Error($"An error has occured while report initiating on terminal {terminalId}. Reason: {ex.Message}");
                return;
            }
            PluginContext.Log.Info($"Report initiating on terminal {terminalId} was successfully completed");
        }
    }
}
