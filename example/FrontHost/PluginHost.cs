/*
 * Loads the SOLRITRA payment plug-in against a stand-alone Front object and turns typed command
 * lines into the calls the point-of-sale program would make. The constructor points all four
 * PluginContext services at the front, adds a tips donation type and a user by PIN, creates the
 * plug-in, and takes its payment processor and its private button and shift-close handlers by
 * reflection. Execute parses one command line; Pay runs an order through OnPaymentAdded and Pay,
 * then processes the donations the plug-in added. The last order paid is kept so return and cancel
 * commands can name it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Solritra;
using Resto.Front.Api.UI;

namespace FrontHost
{
    /// <summary>
    /// Does the front's part for the plug-in on the plain front: loads it, and runs the cashier's
    /// commands through it.
    /// </summary>
    public class PluginHost : IDisposable
    {
        /// <summary>
        /// Help text only; the switch in Execute decides which words work, and quit is caught by
        /// Program before Execute sees it.
        /// </summary>
        public const string Commands = "service, terminal, report, close-shift, pay SUM [NAME:PRICE:QTY ...], return SUM, " +
                                       "return-without-order SUM, cancel SUM, cancel-silently SUM, quit";

        private readonly Front _front;
        private readonly SolritraPaymentPlugin _plugin;
        private readonly Dictionary<string, Action<IViewManager, IReceiptPrinter>> _buttons;
        private readonly Action<IReceiptPrinter, IViewManager> _closeShift;
        /// <summary>
        /// One card payment type with a new ID per run; every payment, return and cancel below
        /// passes its ID.
        /// </summary>
        private readonly PaymentType _card = new PaymentType { Id = Guid.NewGuid(), Name = "SOLRITRA" };
        /// <summary>
        /// An empty user passed as cashier to every processor call.
        /// </summary>
        private readonly User _cashier = new User();
        /// <summary>
        /// Set by each pay command and null before the first, so return and cancel then pass a null
        /// order ID.
        /// </summary>
        private Order _lastOrder;

        public PluginHost(Front front)
        {
            _front = front;
            // The same Front object fills all four services, so it implements each of these
            // interfaces.
            PluginContext.Log = front;
            PluginContext.Operations = front;
            PluginContext.Notifications = front;
            PluginContext.Integration = front;
            // The tips donation type lists _card as its only payment type.
            front.DonationTypes.Add(new DonationType { Name = "Tips", PaymentTypes = new[] { _card } });
            front.UsersByPin["PLUGIN_USER_PIN"] = new User();

            _plugin = new SolritraPaymentPlugin();

            // The front refuses the licence, so what it would have been handed on registration is
            // taken from the plug-in.
            Processor = (IExternalPaymentProcessor)typeof(SolritraPaymentPlugin)
                .GetField("_paymentSystem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_plugin);
            // Keyed by the command word; each value is a private plug-in method bound by name, so
            // a missing or renamed method fails here in the constructor.
            _buttons = new Dictionary<string, Action<IViewManager, IReceiptPrinter>>
            {
                ["service"] = Handler<Action<IViewManager, IReceiptPrinter>>("ShowServiceMenu"),
                ["terminal"] = Handler<Action<IViewManager, IReceiptPrinter>>("ShowTerminalChooser"),
                ["report"] = Handler<Action<IViewManager, IReceiptPrinter>>("ShowReportsMenu")
            };
            // This handler takes the printer before the view manager, the reverse of the button
            // handlers' order.
            _closeShift = Handler<Action<IReceiptPrinter, IViewManager>>("InitiateReportOnTerminal");
        }

        /// <summary>
        /// Read from the plug-in's private _paymentSystem field in the constructor; a missing field
        /// throws there.
        /// </summary>
        public IExternalPaymentProcessor Processor { get; }

        /// <summary>
        /// Binds the named private instance method of the plug-in to delegate type T;
        /// CreateDelegate throws if the method is absent or its signature does not match T.
        /// </summary>
        private T Handler<T>(string method) where T : Delegate
        {
            return (T)Delegate.CreateDelegate(typeof(T), _plugin,
                typeof(SolritraPaymentPlugin).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance));
        }

        public void Execute(string command)
        {
            // Empty entries are dropped, so "pay  12.5" parses like "pay 12.5"; an empty line
            // gives no words and reaches the default help text.
            var words = command.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The second word is parsed as the sum for every command, invariant culture: "pay
            // 12,5" or "report x" throws FormatException, while a lone word gives 0.
            var sum = words.Length > 1 ? decimal.Parse(words[1], CultureInfo.InvariantCulture) : 0;
            var context = new PaymentDataContext();
            switch (words.FirstOrDefault())
            {
                case "service":
                case "terminal":
                case "report":
                    // The front serves as both view manager and printer.
                    _buttons[words[0]](_front, _front);
                    break;
                case "close-shift":
                    _closeShift(_front, _front);
                    break;
                case "pay":
                    // Each word after the sum is NAME:PRICE:QTY, so "tea:2.50:3" gives product
                    // tea, price 2.50, amount 3; parsing is deferred until AddOrder enumerates the
                    // items, and a missing part throws IndexOutOfRangeException there.
                    Pay(sum, words.Skip(2).Select(item => item.Split(':')).Select(item => new OrderProductItem
                    {
                        Product = new Product { Name = item[0] },
                        Price = decimal.Parse(item[1], CultureInfo.InvariantCulture),
                        Amount = decimal.Parse(item[2], CultureInfo.InvariantCulture)
                    }));
                    break;
                case "return":
                    // Refers to the last order paid, or null before any pay; the sum is not
                    // compared with what was paid.
                    Processor.ReturnPayment(sum, _lastOrder?.Id, _card.Id, Guid.NewGuid(), null, _cashier, _front, _front, context);
                    break;
                case "return-without-order":
                    // No order ID is passed, and pointOfSale is null in every processor call here.
                    Processor.ReturnPaymentWithoutOrder(sum, _card.Id, null, _cashier, _front, _front);
                    break;
                case "cancel":
                    // Each cancel gets a new transaction ID, and the payment's ID is not kept, so
                    // the two are not linked by ID.
                    Processor.EmergencyCancelPayment(sum, _lastOrder?.Id, _card.Id, Guid.NewGuid(), null, _cashier, _front, _front, context);
                    break;
                case "cancel-silently":
                    // The silent variant takes no view manager.
                    Processor.EmergencyCancelPaymentSilently(sum, _lastOrder?.Id, _card.Id, Guid.NewGuid(), null, _cashier, _front, context);
                    break;
                default:
                    _front.Output.WriteLine("Commands: " + Commands);
                    break;
            }
        }

        private void Pay(decimal sum, IEnumerable<IOrderItem> items)
        {
            // _lastOrder is set before paying, so an order whose Pay throws is still what return
            // and cancel refer to.
            var order = _lastOrder = _front.AddOrder(items);
            var context = new PaymentDataContext();
            // OnPaymentAdded and Pay share this context, so anything the plug-in puts on it in the
            // first call is visible in the second.
            Processor.OnPaymentAdded(order, new PaymentItem { Type = _card, Sum = sum }, _cashier, _front, _front, _front, context);
            Processor.Pay(sum, order, _card.Id, Guid.NewGuid(), null, _cashier, _front, _front, _front, context);

            // As the front does with the order's unprocessed external payments: each donation the
            // plug-in added is processed silently when the plug-in says it can be.
            foreach (var donation in _front.Orders[order.Id].Donations.OfType<PaymentItem>())
            {
                // Hands the custom data the plug-in attached back in a new context; a donation
                // without external additional data gets null.
                var donationContext = new PaymentDataContext { CustomData = (donation.AdditionalData as ExternalPaymentItemAdditionalData)?.CustomData };
                // A donation the plug-in will not pay silently stays as it was, with no message.
                if (Processor.CanPaySilently(donation.Sum, order.Id, donation.Type.Id, donationContext))
                {
                    Processor.PaySilently(donation.Sum, order.Id, donation.Type.Id, Guid.NewGuid(), null, _cashier, _front, donationContext);
                }
            }
            // Lists every donation now on the order, whether processed or not.
            _front.Output.WriteLine($"Order {order.Number} donations: " +
                                    string.Join(", ", _front.Orders[order.Id].Donations.Select(d => $"{d.Type.Name} {d.Sum}")));
        }

        public void Dispose()
        {
            // Only the plug-in is disposed; the front belongs to the caller.
            _plugin.Dispose();
        }
    }
}
