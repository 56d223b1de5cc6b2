/*
 * Drives the plug-in's authorization, terminal and transaction services against the shared server,
 * checking what the server recorded. Each test starts signed in because xUnit builds a new
 * ApiTests for every test and its constructor calls SignIn. Tests that break the stored token or
 * settings either restore them or rely on the next constructor signing in again.
 */
using System;
using System.Linq;
using System.Net.Http;
using SOLRITRA.Integration.BLL;
using SOLRITRA.Integration.Interfaces;
using Xunit;
using static Solritra.Tests.ApiFixture;

namespace Solritra.Tests
{
    [Collection("api")]
    public class ApiTests
    {
        private readonly ApiFixture _fixture;

        public ApiTests(ApiFixture fixture)
        {
            _fixture = fixture;
            _fixture.SignIn();
        }

        [Fact]
        public void SignInStoresTheUserAndGivesTheExpiry()
        {
            // A different name is stored first, so the username assertion proves that SignIn
            // overwrote it.
            new DataStorageService().SaveCurrentUsername("nobody");
            var expiry = _fixture.SignIn();

            // DateTime.Now is read after the call, so a token issued with a one-hour lifetime
            // falls just under Now plus 3600 seconds.
            Assert.InRange(expiry, DateTime.Now.AddSeconds(3590), DateTime.Now.AddSeconds(3600));
            Assert.Equal(UserName, Get<IDataStorageService>().GetCurrentUsername());
            // A rejected password surfaces as the HTTP exception itself, with no wrapping, because
            // Run unwraps the task.
            Assert.Throws<HttpRequestException>(() => Run(() => Get<IAuthorizationService>().Authorize(UserName, "wrong")));
            // An empty client ID fails inside the client with this exact message, before any
            // request is sent.
            Assert.Equal("Authorize error: ClientID not specified!",
                Assert.Throws<InvalidOperationException>(() => _fixture.SignIn("")).Message);
        }

        [Fact]
        public void TerminalsAreListedAndReportsReachTheTerminal()
        {
            var terminals = Run(() => Get<ITerminalService>().GetAsync()).Embedded.Terminals.ToList();
            // The server is expected to list exactly five terminals, TerminalId(1) to
            // TerminalId(5), in that order.
            Assert.Equal(Enumerable.Range(1, 5).Select(TerminalId), terminals.Select(t => t.Id));
            Assert.Equal("Restaurant", Run(() => Get<ITerminalService>().GetAsync(TerminalId(2))).Name);

            Run(() => Get<ITerminalService>().ReportAsync(TerminalId(3), SolritraReportType.EndOfDayReport));
            // The server records each report as "terminal GUID/report type", appending to a list
            // that every test shares, so only the last entry is checked.
            Assert.Equal($"{TerminalId(3)}/EndOfDayReport", _fixture.Api.Reports.Last());
        }

        [Fact]
        public void TransactionGoesThroughTheStagesToTheTerminalsOutcome()
        {
            var service = Get<ITransactionService>();
            // The amount is in minor units: 1000 means GBP 10.00.
            var created = Run(() => service.CreateAsync(new CreatingTransaction { Amount = 1000, Currency = "GBP", Type = TransactionType.Payment }, TerminalId(2)));
            Assert.Equal(TransactionStage.Queued, created.Stage);

            // Three successive polls must walk the transaction through PresentCard, then PinEntry,
            // then completion with no current step.
            var steps = Enumerable.Range(0, 3).Select(_ => Run(() => service.GetAsync(created.Id, TerminalId(2)))).ToList();
            Assert.Equal(new TransactionStep?[] { TransactionStep.PresentCard, TransactionStep.PinEntry, null }, steps.Select(t => t.CurrentStep));
            Assert.Equal(TransactionStage.Complete, steps[2].Stage);
            Assert.Equal(TransactionStatus.Successful, steps[2].Status);
            Assert.Equal(250, steps[2].AmountGratuity);
            // The final amount is 1000 plus a tip of 250 plus no cashback, giving 1250.
            Assert.Equal(1250, steps[2].FinalTransactionAmount);

            var ticket = Run(() => service.GetReceiptAsync(created.Id, TerminalId(2)));
            // 1250 minor units are printed on the merchant receipt as "GBP 12.50".
            Assert.Equal("GBP 12.50", ticket.MerchantReceipt.FinalAmount);
            Assert.Equal("CUSTOMER COPY", ticket.CustomerReceipt.FinalMessages.Single());
            Assert.Contains(Run(() => service.GetAsync(TerminalId(2))).Embedded.Transactions, t => t.Id == created.Id);
        }

        [Fact]
        public void UnfinishedTransactionCanBeCancelledAndBlocksTheTerminalUntilThen()
        {
            var service = Get<ITransactionService>();
            var payment = new CreatingTransaction { Amount = 500, Currency = "GBP", Type = TransactionType.Payment };
            var created = Run(() => service.CreateAsync(payment, TerminalId(5)));

            // A second create on the same terminal while the first is unfinished is refused as a
            // conflict.
            Assert.Throws<SolritraApiConflictException>(() => Run(() => service.CreateAsync(payment, TerminalId(5))));
            Assert.Throws<SolritraApiNotFoundException>(() => Run(() => service.GetReceiptAsync(created.Id, TerminalId(5))));
            Run(() => service.CancelAsync(created.Id, TerminalId(5)));
            Assert.Equal(TransactionStatus.Cancelled, Run(() => service.GetAsync(created.Id, TerminalId(5))).Status);
            // A transaction that is already cancelled cannot be cancelled again.
            Assert.Throws<SolritraApiConflictException>(() => Run(() => service.CancelAsync(created.Id, TerminalId(5))));
            Assert.Throws<SolritraApiNotFoundException>(() => Run(() => Get<ITerminalService>().GetAsync(Guid.NewGuid())));
        }

        [Fact]
        public void ExpiredTokenIsRefreshedKeepingTheRefreshToken()
        {
            var storage = new DataStorageService();
            var token = storage.GetApplicationToken();
            // Storing DateExpire as Now marks the token expired, so the next call has to refresh
            // it before the request.
            storage.SaveApplicationToken(new AppToken { AccessToken = token.AccessToken, RefreshToken = token.RefreshToken, TokenType = "Bearer", DateExpire = DateTime.Now });

            Run(() => Get<ITerminalService>().GetAsync());

            var renewed = storage.GetApplicationToken();
            Assert.NotEqual(token.AccessToken, renewed.AccessToken);
            Assert.Equal(token.RefreshToken, renewed.RefreshToken);
            // The renewed token must get a new access token and a fresh hour of life while keeping
            // the same refresh token.
            Assert.True(renewed.DateExpire > DateTime.Now.AddMinutes(59));
        }

        [Fact]
        public void RejectedTokensAndMissingSettingsFail()
        {
            var storage = new DataStorageService();
            // This token is not expired, so "stale" is sent as it is. The server rejects it, and
            // IsType requires exactly SolritraApiException, not a subclass.
            storage.SaveApplicationToken(new AppToken { AccessToken = "stale", RefreshToken = "unknown", TokenType = "Bearer", DateExpire = DateTime.Now.AddHours(1) });
            Assert.IsType<SolritraApiException>(Record.Exception(() => Run(() => Get<ITerminalService>().GetAsync())));

            // Once the token is expired, a refresh is tried with the unknown refresh token, and
            // that refusal gets its own exception type.
            storage.SaveApplicationToken(new AppToken { AccessToken = "stale", RefreshToken = "unknown", TokenType = "Bearer", DateExpire = DateTime.Now });
            Assert.Throws<RefreshTokenIsInvalidException>(() => Run(() => Get<ITerminalService>().GetAsync()));
        }

        [Fact]
        public void MissingClientCredentialsOrHostFailBeforeAnyRequest()
        {
            // The transaction count taken before and after shows that neither credential failure
            // reached the server.
            var count = _fixture.Api.Transactions.Count;
            var payment = new CreatingTransaction { Amount = 100, Currency = "GBP", Type = TransactionType.Payment };
            Get<IDataStorageService>().SaveApplicationSecret(new AppSecret { ClientId = "", ClientSecret = ClientSecret });
            Assert.Throws<ClientIdNotSetException>(() => Run(() => Get<ITransactionService>().CreateAsync(payment, TerminalId(1))));
            Get<IDataStorageService>().SaveApplicationSecret(new AppSecret { ClientId = ClientId, ClientSecret = "" });
            Assert.Throws<ClientSecretNotSetException>(() => Run(() => Get<ITransactionService>().CreateAsync(payment, TerminalId(1))));
            Assert.Equal(count, _fixture.Api.Transactions.Count);

            var host = Resto.Front.Api.Solritra.Properties.Settings.Default.Host;
            // Settings.Default is shared by every later test, so the host is restored in finally
            // even if the assertion fails.
            Resto.Front.Api.Solritra.Properties.Settings.Default["Host"] = "";
            try
            {
                Assert.Equal("SOLRITRA host not specified!",
                    Assert.Throws<InvalidOperationException>(() => Run(() => Get<ITerminalService>().GetAsync())).Message);
            }
            finally
            {
                Resto.Front.Api.Solritra.Properties.Settings.Default["Host"] = host;
            }
        }
    }
}
