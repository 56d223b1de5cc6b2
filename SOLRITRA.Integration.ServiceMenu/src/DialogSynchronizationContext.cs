using System;
using System.Threading;
using System.Windows.Forms;

namespace SOLRITRA.Integration.ServiceMenu
{
    /// <summary>
    /// Runs the dialog's await continuations on the dialog's own thread. Under Mono, the Windows Forms
    /// context posts to the thread that first showed a form, which has ended by the time the service
    /// menu is opened again, so without this a second sign-in never finishes.
    /// </summary>
    internal class DialogSynchronizationContext : SynchronizationContext
    {
        private readonly Control _dialog;

        public DialogSynchronizationContext(Control dialog)
        {
            _dialog = dialog;
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            try
            {
                _dialog.BeginInvoke(callback, state);
            }
            catch (InvalidOperationException)
            {
                // The dialog is closed: a sign-in still running goes on on the thread pool.
                base.Post(callback, state);
            }
        }

        public override void Send(SendOrPostCallback callback, object state)
        {
            _dialog.Invoke(callback, state);
        }

        public override SynchronizationContext CreateCopy()
        {
            return new DialogSynchronizationContext(_dialog);
        }
    }
}
