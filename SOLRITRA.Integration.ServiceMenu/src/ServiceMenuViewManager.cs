using SOLRITRA.Integration.Interfaces;
using System;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace SOLRITRA.Integration.ServiceMenu
{
    /// <summary>
    /// Shows the service menu. The dialog runs modally on its own STA thread, which this call waits
    /// for, so the caller's thread never gets a Windows Forms synchronization context.
    /// </summary>
    public class ServiceMenuViewManager : IDisposable
    {
        public void ShowServiceMenu(IDataStorageService dataStorageService, IAuthorizationService authorizationService, ISolritraLogger logger)
        {
            ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = new ServiceMenuForm(dataStorageService, authorizationService, logger))
                    {
                        form.ShowDialog();
                    }
                }
                catch (Exception ex)
                {
                    error = ExceptionDispatchInfo.Capture(ex);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();

            // A failure on the dialog's thread reaches the caller instead of ending the process.
            error?.Throw();
        }

        /// <summary>
        /// The dialog is disposed on its own thread when it closes, so nothing is left to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
