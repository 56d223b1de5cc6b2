// Stand-in for the front (point-of-sale) program's API, which no package registry serves: the
// types the plug-in names, with the members it calls.

using System.Collections.Generic;
using Resto.Front.Api.Data.Cheques;

namespace Resto.Front.Api.UI
{
    /// <summary>
    /// The cashier's screen as a plug-in may use it.
    /// </summary>
    public interface IViewManager
    {
        /// <summary>
        /// Returns the index of the chosen item, or -1 when the cashier cancels.
        /// </summary>
        int ShowChooserPopup(string title, IReadOnlyList<string> items, int selectedIndex = -1);

        void ChangeProgressBarMessage(string message);

        void ShowErrorPopup(string message);
    }

    public interface IReceiptPrinter
    {
        bool Print(ReceiptSlip slip);
    }
}
