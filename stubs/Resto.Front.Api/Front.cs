// Stand-in for the front (point-of-sale) program itself, a host program that can't be had here: a
// plain front that writes its log, messages, popups and slips to a TextWriter and reads the cashier's
// choices from a TextReader (the console by default).

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Resto.Front.Api.Data.Cheques;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public class Front : ILog, IOperationService, INotificationService, IIntegrationService, IViewManager, IReceiptPrinter
    {
        public Front(TextReader input = null, TextWriter output = null)
        {
            Input = input ?? Console.In;
            Output = output ?? Console.Out;
        }

        public TextReader Input { get; }

        public TextWriter Output { get; }

        public Dictionary<string, Action<IViewManager, IReceiptPrinter>> Buttons { get; } = new Dictionary<string, Action<IViewManager, IReceiptPrinter>>();

        public List<Action<IReceiptPrinter, IViewManager>> CafeSessionClosingHandlers { get; } = new List<Action<IReceiptPrinter, IViewManager>>();

        public List<IDonationType> DonationTypes { get; } = new List<IDonationType>();

        public Dictionary<string, User> UsersByPin { get; } = new Dictionary<string, User>();

        /// <summary>
        /// The front's current snapshot of each order; a plug-in keeps the snapshot it was handed.
        /// </summary>
        public Dictionary<Guid, Order> Orders { get; } = new Dictionary<Guid, Order>();

        public Order AddOrder(IEnumerable<IOrderItem> items)
        {
            var order = new Order(Guid.NewGuid(), Orders.Count + 1, items.ToList(), new IPaymentItem[0]);
            Orders[order.Id] = order;
            return order;
        }

        public void Info(string message) => Output.WriteLine($"[info] {message}");

        public void Warn(string message) => Output.WriteLine($"[warn] {message}");

        public void Error(string message) => Output.WriteLine($"[error] {message}");

        /// <summary>
        /// The front's licence does not cover the plug-in's module, so registration always fails.
        /// </summary>
        public IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentSystem, bool backgroundOnly)
        {
            throw new LicenseRestrictionException($"Payment system {paymentSystem.PaymentSystemKey}: the licence does not cover the plug-in's module");
        }

        public void AddErrorMessage(string message, string source) => Output.WriteLine($"[error message] {source}: {message}");

        public void AddWarningMessage(string message, string source) => Output.WriteLine($"[warning message] {source}: {message}");

        public void AddNotificationMessage(string message, string source) => Output.WriteLine($"[notification] {source}: {message}");

        /// <summary>
        /// The order argument is ignored here, so every donation type in DonationTypes comes back
        /// for any order, whereas the front returns only the donation types compatible with the
        /// given order.
        /// </summary>
        public IReadOnlyList<IDonationType> GetDonationTypesCompatibleWith(IOrder order) => DonationTypes;

        public ICredentials AuthenticateByPin(string pin)
        {
            if (!UsersByPin.TryGetValue(pin, out var user))
            {
                throw new AuthenticationException("Unknown pin");
            }
            return user;
        }

        public IOrder GetOrderById(Guid orderId) => Orders[orderId];

        public IPaymentItem AddDonation(ICredentials credentials, IOrder order, IDonationType donationType, IPaymentType paymentType,
            IPaymentItemAdditionalData additionalData, bool processed, decimal sum)
        {
            var donation = new PaymentItem { Type = paymentType, Sum = sum, AdditionalData = additionalData };
            var id = order.Id;
            Orders[id] = Orders[id].WithDonation(donation);
            return donation;
        }

        public IDisposable SubscribeOnCafeSessionClosing(Action<IReceiptPrinter, IViewManager> handler)
        {
            CafeSessionClosingHandlers.Add(handler);
            return new Subscription(() => CafeSessionClosingHandlers.Remove(handler));
        }

        public IDisposable AddButton(string caption, Action<IViewManager, IReceiptPrinter> callback)
        {
            Buttons.Add(caption, callback);
            return new Subscription(() => Buttons.Remove(caption));
        }

        /// <summary>
        /// Writes the title and the numbered items, then reads the number of the choice; an empty line
        /// or anything but the number of an item cancels.
        /// </summary>
        public int ShowChooserPopup(string title, IReadOnlyList<string> items, int selectedIndex = -1)
        {
            // The selectedIndex argument is never used here, so no item is shown as preselected,
            // whereas the front's chooser opens with the item at that index selected.
            Output.WriteLine(title);
            for (var i = 0; i < items.Count; i++)
            {
                Output.WriteLine($"  {i}: {items[i]}");
            }
            Output.Write("choice> ");
            return int.TryParse(Input.ReadLine(), out var choice) && choice >= 0 && choice < items.Count ? choice : -1;
        }

        public void ChangeProgressBarMessage(string message) => Output.WriteLine($"[progress] {message}");

        public void ShowErrorPopup(string message) => Output.WriteLine($"[error popup] {message}");

        public bool Print(ReceiptSlip slip)
        {
            foreach (var line in slip.Doc.Elements())
            {
                Output.WriteLine(line.Name == "line" ? new string('-', 32) : line.Value);
            }
            Output.WriteLine(new string('=', 32));
            return true;
        }

        private class Subscription : IDisposable
        {
            private readonly Action _unsubscribe;

            public Subscription(Action unsubscribe)
            {
                _unsubscribe = unsubscribe;
            }

            public void Dispose() => _unsubscribe();
        }
    }
}
