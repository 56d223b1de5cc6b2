/*
 * Loads the plug-in into a console-driven Front whose input supplies the cashier's answers, then
 * runs its commands and checks the printed output and what the shared server recorded. Load stores
 * the current terminal before building the host, so the plug-in reads it at load time. Server
 * lists only grow, so checks skip the entries that existed before.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using FrontHost;
using Resto.Front.Api;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Solritra;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using Xunit;
using static Solritra.Tests.ApiFixture;

namespace Solritra.Tests
{
    /// <summary>
    /// The plug-in loaded on the plain front as the example loads it, with the SOLRITRA stand-in.
    /// </summary>
    [Collection("api")]
    public class PluginTests
    {
        private readonly ApiFixture _fixture;
        /// <summary>
        /// One writer collects the output of every Load in a test, so later checks also see what
        /// earlier loads printed.
        /// </summary>
        private readonly StringWriter _output = new StringWriter();
        /// <summary>
        /// This is replaced on each Load, so it always points at the most recently loaded front.
        /// </summary>
        private Front _front;

        public PluginTests(ApiFixture fixture)
        {
            _fixture = fixture;
            _fixture.SignIn();
        }

        /// <summary>
        /// Loads the plug-in with terminal 1 to 5 of the stand-in as the current one (0: none), and
        /// the cashier's answers as the front's input.
        /// </summary>
        private PluginHost Load(int terminal, string input = "")
        {
            // Guid.Empty is stored for 0, meaning no current terminal.
            Get<IDataStorageService>().SaveCurrentTerminalId(terminal == 0 ? Guid.Empty : TerminalId(terminal));
            _front = new Front(new StringReader(input), _output);
            return new PluginHost(_front);
        }

        private string Output => _output.ToString();

        private static Guid CurrentTerminal(PluginHost host) => ((SolritraPaymentProcessor)host.Processor).TerminalId;

        [Fact]
        public void LoadLogsTheLicenceRefusalAddsNoButtonAndWarnsWithoutSignIn()
        {
            // With storage cleared there is no client secret or token, which produces the sign-in
            // warning below.
            StorageTests.ClearStorage();
            using (Load(0))
            {
                Assert.Contains("[warn] Payment system SOLRITRA: the licence does not cover the plug-in's module", Output);
                Assert.Empty(_front.Buttons);
                Assert.Empty(_front.CafeSessionClosingHandlers);
                Assert.Contains("[warning message] SOLRITRA: To work with the SOLRITRA payment system, you must: Enter the client ID and client secret and authorize in the service menu", Output);
            }
        }

        [Fact]
        public void SelectTerminalStoresTheChoiceAndACancelledChooserKeepsIt()
        {
            // The terminal chooser counts from 0, so the answer 1 picks the second listed
            // terminal, TerminalId(2). The empty second line cancels the next chooser.
            using (var host = Load(1, "1\n\n"))
            {
                host.Execute("terminal");
                Assert.Contains("4: Upstairs, serial - SN-2105 (PAX)", Output);
                Assert.Equal(TerminalId(2), Get<IDataStorageService>().GetCurrentTerminalId());
                Assert.Equal(TerminalId(2), CurrentTerminal(host));

                host.Execute("terminal");
                // The cancelled chooser leaves both the stored terminal and the processor's
                // terminal at TerminalId(2).
                Assert.Equal(TerminalId(2), Get<IDataStorageService>().GetCurrentTerminalId());
                Assert.Equal(TerminalId(2), CurrentTerminal(host));
            }
        }

        [Fact]
        public void ReportsReachTheCurrentTerminalAndACancelledChooserSendsNone()
        {
            var before = _fixture.Api.Reports.Count;
            // The answers 0, 1 and 2 pick XReport, ZReport and EndOfDayReport. The answer "none"
            // cancels the fourth run, so four commands send three reports.
            using (var host = Load(3, "0\n1\n2\nnone\n"))
            {
                for (var i = 0; i < 4; i++)
                {
                    host.Execute("report");
                }
            }
            Assert.Equal(new[] { "XReport", "ZReport", "EndOfDayReport" }.Select(type => $"{TerminalId(3)}/{type}"), _fixture.Api.Reports.Skip(before));
        }

        [Fact]
        public void ShiftClosingSendsAZReportOrWarnsWithoutTerminal()
        {
            var before = _fixture.Api.Reports.Count;
            using (var host = Load(1))
            {
                host.Execute("close-shift");
            }
            // With no current terminal, closing the shift sends nothing and only logs the warning.
            using (var host = Load(0))
            {
                host.Execute("close-shift");
            }
            Assert.Equal(new[] { $"{TerminalId(1)}/ZReport" }, _fixture.Api.Reports.Skip(before));
            Assert.Contains("[warn] Report initiating on terminal cancelled because the current terminal has not been set", Output);
        }

        [Fact]
        public void PayPrintsBothSlipsAndAddsTheTipAsADonation()
        {
            using (var host = Load(2))
            {
                // The item prices 4.50 and 8 must reach the server as unitPrice 450 and 800 minor
                // units.
                host.Execute("pay 12.50 Soup:4.50:1 Steak:8:1");
            }

            Assert.Equal(new[] { 450, 800 }, _fixture.Api.Transactions.Last().Items.Select(item => (int)item["unitPrice"]));
            var merchant = Output.IndexOf("MERCHANT COPY", StringComparison.Ordinal);
            // "GBP 12.50" must appear before the first "MERCHANT COPY", and "CUSTOMER COPY" after
            // it, which fixes the order in which the slips are printed.
            Assert.InRange(Output.IndexOf("GBP 12.50", StringComparison.Ordinal), 0, merchant);
            Assert.InRange(Output.IndexOf("CUSTOMER COPY", StringComparison.Ordinal), merchant, int.MaxValue);
            // The 250 minor-unit tip comes back as a donation of 2.5 on the single order.
            Assert.Equal(2.5m, _front.Orders.Values.Single().Donations.Single().Sum);
            Assert.Contains("[warn] Silent pay not supported", Output);
        }

        private string PayFailure(int terminal)
        {
            using (var host = Load(terminal))
            {
                return Assert.Throws<PaymentActionFailedException>(() => host.Execute("pay 1.00")).Message;
            }
        }

        [Fact]
        public void PayFailsWithTheCodesMessage()
        {
            Assert.Equal("Transaction not completed!", PayFailure(3));
            Assert.Equal("Transaction canceled by user!", PayFailure(4));
            // With terminal 0, the payment fails on the plug-in's own check for a selected
            // terminal.
            Assert.Equal("Select current terminal!", PayFailure(0));

            var service = Get<ITransactionService>();
            // An open transaction on terminal 5 makes the plug-in's payment conflict. The test
            // then cancels it so that terminal 5 is free again.
            var open = Run(() => service.CreateAsync(new CreatingTransaction { Amount = 100, Currency = "GBP", Type = TransactionType.Payment }, TerminalId(5)));
            Assert.Equal("Your current payment may not be completed in the POS terminal. Complete the current payment and try again", PayFailure(5));
            Run(() => service.CancelAsync(open.Id, TerminalId(5)));

            // Storage is cleared and only the credentials are saved, so there is no token and the
            // payment fails on authentication. The next test's constructor signs in again.
            StorageTests.ClearStorage();
            Get<IDataStorageService>().SaveApplicationSecret(new AppSecret { ClientId = ClientId, ClientSecret = ClientSecret });
            Assert.Equal("Creating transaction request failed because of authentication error. Please logout then login and try again", PayFailure(1));
        }

        /// <summary>
        /// The SOLRITRA service, with every poll of a transaction lost.
        /// </summary>
        private class PollsLost : ITransactionService
        {
            private readonly ITransactionService _service = Get<ITransactionService>();

            public Task<IRetrievedTransaction> CreateAsync(ICreatingTransaction transaction, Guid terminalId) => _service.CreateAsync(transaction, terminalId);

            public Task<ITransactionsList> GetAsync(Guid terminalId) => _service.GetAsync(terminalId);

            /// <summary>
            /// This is not an async method, so the exception is thrown at the call itself rather
            /// than returned as a faulted task. The manager never sees the transaction progress.
            /// </summary>
            public Task<IRetrievedTransaction> GetAsync(Guid transactionId, Guid terminalId) => throw new HttpRequestException("Connection lost");

            public Task CancelAsync(Guid transactionId, Guid terminalId) => _service.CancelAsync(transactionId, terminalId);

            public Task<IRetrievedTicket> GetReceiptAsync(Guid transactionId, Guid terminalId) => _service.GetReceiptAsync(transactionId, terminalId);
        }

        [Fact]
        public void StalledPaymentIsForciblyCancelledAndReportedAsATimeout()
        {
            // The manager is built on PollsLost, so its polling never succeeds and it has to
            // cancel the transaction itself.
            var manager = new SolritraTransactionManager(new PollsLost());
            var payment = new CreatingTransaction { Amount = 100, Currency = "GBP", Type = TransactionType.Payment };

            Assert.Equal("Transaction was forcibly cancelled! Timed out trying to connect to SOLRITRA service.",
                Assert.Throws<TransactionCancelledTimeoutException>(() => Run(() => manager.CreateAsync(payment, TerminalId(1)))).Message);
            // The server's last transaction being Cancelled shows that the forced cancel reached
            // the server through the wrapped CancelAsync.
            Assert.Equal("Cancelled", _fixture.Api.Transactions.Last().Status);
        }

        [Fact]
        public void ReturnsAndEmergencyCancelsAreReversalsOfTheSum()
        {
            var before = _fixture.Api.Transactions.Count;
            using (var host = Load(1))
            {
                foreach (var command in new[] { "return 3.00", "return-without-order 4", "cancel 5", "cancel-silently 6" })
                {
                    host.Execute(command);
                }
            }
            // Each command must create a Reversal for its sum in minor units: 3.00 becomes 300,
            // and 4, 5 and 6 become 400, 500 and 600.
            Assert.Equal(new[] { "Reversal 300", "Reversal 400", "Reversal 500", "Reversal 600" },
                _fixture.Api.Transactions.Skip(before).Select(t => $"{t.Type} {t.Amount}"));
        }
    }
}
