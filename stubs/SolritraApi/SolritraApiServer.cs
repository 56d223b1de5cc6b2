// Stand-in for the SOLRITRA cloud API and its OAuth 2 sign-in, a server that commands card terminals.
// Every answer is computed from the requests and from terminals.json; a terminal's customer pays,
// declines, cancels or never answers, as that file says.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SolritraApi
{
    public class SolritraApiServer : IDisposable
    {
        private static readonly string[] ReportTypes = { "XReport", "ZReport", "EndOfDayReport" };

        private readonly object _sync = new object();
        private readonly HttpListener _listener = new HttpListener();
        private readonly List<JObject> _terminals;
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        private readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
        private readonly HashSet<string> _refreshTokens = new HashSet<string>();

        public string Prefix { get; set; } = "http://localhost:5080/";

        /// <summary>
        /// Client secrets by client ID.
        /// </summary>
        public Dictionary<string, string> Clients { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Passwords by user name.
        /// </summary>
        public Dictionary<string, string> Users { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Lifetime in seconds of the access tokens given from now on.
        /// </summary>
        public int TokenLifetime { get; set; } = 3600;

        /// <summary>
        /// The reports printed, each as "terminal ID/report type".
        /// </summary>
        public List<string> Reports { get; } = new List<string>();

        public List<Transaction> Transactions { get; } = new List<Transaction>();

        public SolritraApiServer()
        {
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(SolritraApiServer).Assembly.CodeBase).LocalPath), "terminals.json");
            _terminals = JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList();
        }

        public void Start()
        {
            _listener.Prefixes.Add(Prefix);
            _listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                // A request that fails, or a client that goes away, ends only that request.
                try
                {
                    try
                    {
                        lock (_sync)
                        {
                            Handle(context.Request, context.Response);
                        }
                    }
                    catch (Exception ex) when (!(ex is HttpListenerException || ex is ObjectDisposedException))
                    {
                        Answer(context.Response, 500, ex.Message);
                    }
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"{context.Request.HttpMethod} {context.Request.Url}: {ex.Message}");
                }
            }
        }

        private void Handle(HttpListenerRequest request, HttpListenerResponse response)
        {
            var path = request.Url.AbsolutePath.Substring(new Uri(Prefix).AbsolutePath.Length);
            var method = request.HttpMethod;
            switch (path)
            {
                case "oauth2/authorize":
                    SignIn(request, response);
                    return;
                case "oauth2/token" when method == "POST":
                    IssueToken(request, response);
                    return;
                case "signed-in":
                    Answer(response, 200, "Signed in");
                    return;
            }

            var token = (request.Headers["Authorization"] ?? "").Replace("Bearer ", "");
            if (!_accessTokens.TryGetValue(token, out var expiry) || expiry <= DateTime.UtcNow)
            {
                Answer(response, 401, "Unauthorized");
                return;
            }

            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Length == 1 && segments[0] == "terminal" && method == "GET")
            {
                Answer(response, 200, new JObject
                {
                    ["_embedded"] = new JObject { ["terminals"] = new JArray(_terminals.Select(TerminalJson)) },
                    ["_links"] = Links(("self", Prefix + "terminal/"))
                });
                return;
            }

            var terminal = segments.Length > 1 && segments[0] == "terminal" ? _terminals.FirstOrDefault(t => (string)t["id"] == segments[1]) : null;
            var terminalId = Guid.Parse((string)terminal?["id"] ?? Guid.Empty.ToString());
            var transactions = Transactions.Where(t => t.TerminalId == terminalId).ToList();
            var transaction = segments.Length > 3 && segments[2] == "transaction" ? transactions.FirstOrDefault(t => t.Id.ToString() == segments[3]) : null;
            var route = $"{method} {segments.Length} {(segments.Length > 2 ? segments[2] : "")} {(segments.Length > 4 ? segments[4] : "")}".Trim();

            if (terminal == null || (segments.Length > 3 && segments[2] == "transaction" && transaction == null))
            {
                Answer(response, 404, "Not found");
            }
            else if (route == "GET 2")
            {
                Answer(response, 200, TerminalJson(terminal));
            }
            else if (route == "POST 4 report" && ReportTypes.Contains(segments[3]))
            {
                Reports.Add($"{terminalId}/{segments[3]}");
                Console.WriteLine($"Terminal {terminal["name"]} prints {segments[3]}");
                Answer(response, 200, "");
            }
            else if (route == "POST 3 transaction")
            {
                if (transactions.Any(t => !t.Finished))
                {
                    Answer(response, 409, "A transaction is in progress on this terminal");
                    return;
                }

                var body = JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                transaction = new Transaction
                {
                    Id = Guid.NewGuid(),
                    TerminalId = terminalId,
                    Number = Transactions.Count + 1,
                    Type = (string)body["transactionType"],
                    Amount = (int)body["amount"],
                    Currency = (string)body["currency"],
                    Cashback = (int?)body["amountCashback"],
                    Items = body["items"],
                    Stage = "Queued",
                    DateTime = DateTime.Now
                };
                Transactions.Add(transaction);
                Answer(response, 201, TransactionJson(transaction));
            }
            else if (route == "GET 3 transaction")
            {
                Answer(response, 200, new JObject
                {
                    ["_embedded"] = new JObject { ["transactions"] = new JArray(transactions.Select(TransactionJson)) },
                    ["_links"] = Links(("self", $"{Prefix}terminal/{terminalId}/transaction"))
                });
            }
            else if (route == "GET 4 transaction")
            {
                Advance(transaction, terminal);
                Answer(response, 200, TransactionJson(transaction));
            }
            else if (route == "DELETE 4 transaction")
            {
                if (transaction.Finished)
                {
                    Answer(response, 409, "The transaction is complete");
                    return;
                }

                transaction.Stage = "Complete";
                transaction.Step = null;
                transaction.Status = "Cancelled";
                Answer(response, 200, TransactionJson(transaction));
            }
            else if (route == "GET 5 transaction ticket" && transaction.Finished)
            {
                var self = $"{Prefix}terminal/{terminalId}/transaction/{transaction.Id}";
                Answer(response, 200, new JObject
                {
                    ["merchantReceipt"] = Receipt(transaction, terminal, "MERCHANT COPY"),
                    ["customerReceipt"] = Receipt(transaction, terminal, "CUSTOMER COPY"),
                    ["_links"] = Links(("self", self + "/ticket"), ("transaction", self))
                });
            }
            else
            {
                Answer(response, 404, "Not found");
            }
        }

        /// <summary>
        /// GET serves the login form and sets the XSRF-TOKEN cookie; POST checks the form and sends
        /// the browser on to the redirect URI with a one-time code.
        /// </summary>
        private void SignIn(HttpListenerRequest request, HttpListenerResponse response)
        {
            var client = request.QueryString["client_id"];
            if (client == null || !Clients.ContainsKey(client))
            {
                Answer(response, 400, "Unknown client");
                return;
            }

            if (request.HttpMethod == "GET")
            {
                var xsrf = Guid.NewGuid().ToString("N");
                response.AppendHeader("Set-Cookie", $"XSRF-TOKEN={xsrf}; Path=/");
                response.ContentType = "text/html";
                Answer(response, 200, "<html><body><form method=\"post\" enctype=\"multipart/form-data\">" +
                    "<input name=\"username\"/><input name=\"password\" type=\"password\"/>" +
                    $"<input name=\"_csrf\" type=\"hidden\" value=\"{xsrf}\"/>" +
                    "<input name=\"signInSubmitButton\" type=\"submit\" value=\"Sign in\"/></form></body></html>");
                return;
            }

            var form = ReadMultipartForm(request);
            form.TryGetValue("username", out var username);
            form.TryGetValue("password", out var password);
            form.TryGetValue("_csrf", out var csrf);
            if (csrf == null || csrf != request.Cookies["XSRF-TOKEN"]?.Value)
            {
                Answer(response, 403, "Forbidden");
            }
            else if (username == null || !Users.TryGetValue(username, out var known) || known != password)
            {
                Answer(response, 401, "Wrong user name or password");
            }
            else
            {
                var code = Guid.NewGuid().ToString("N");
                _codes[code] = client;
                response.Redirect($"{request.QueryString["redirect_uri"]}?code={code}&state={request.QueryString["state"]}");
            }
        }

        private void IssueToken(HttpListenerRequest request, HttpListenerResponse response)
        {
            // A client secret never stands in the request URI (RFC 6749, 2.3.1).
            if (request.QueryString["client_secret"] != null)
            {
                Answer(response, 400, "invalid_request");
                return;
            }

            var authorization = request.Headers["Authorization"] ?? "";
            var credentials = authorization.StartsWith("Basic ")
                ? Encoding.GetEncoding("ISO-8859-1").GetString(Convert.FromBase64String(authorization.Substring(6))).Split(new[] { ':' }, 2)
                : new string[0];
            if (credentials.Length != 2 || !Clients.TryGetValue(credentials[0], out var secret) || secret != credentials[1])
            {
                Answer(response, 401, "Unknown client");
                return;
            }

            var query = request.QueryString;
            var answer = new JObject { ["token_type"] = "Bearer", ["expires_in"] = TokenLifetime };
            if (query["grant_type"] == "authorization_code" && _codes.TryGetValue(query["code"] ?? "", out var owner) && owner == credentials[0])
            {
                _codes.Remove(query["code"]);
                var refreshToken = Guid.NewGuid().ToString("N");
                _refreshTokens.Add(refreshToken);
                answer["refresh_token"] = refreshToken;
            }
            else if (query["grant_type"] != "refresh_token" || !_refreshTokens.Contains(query["refresh_token"] ?? ""))
            {
                Answer(response, query["grant_type"] == "refresh_token" ? 401 : 400, "Invalid grant");
                return;
            }

            var accessToken = Guid.NewGuid().ToString("N");
            _accessTokens[accessToken] = DateTime.UtcNow.AddSeconds(TokenLifetime);
            answer["access_token"] = accessToken;
            Answer(response, 200, answer);
        }

        /// <summary>
        /// Each poll moves an unfinished transaction a step: Queued, present card, PIN entry, then
        /// complete with what the terminal's customer does; a customer who never answers leaves it at
        /// PIN entry.
        /// </summary>
        private static void Advance(Transaction transaction, JObject terminal)
        {
            if (transaction.Stage == "Queued")
            {
                transaction.Stage = "InProgress";
                transaction.Step = "PresentCard";
            }
            else if (transaction.Step == "PresentCard")
            {
                transaction.Step = "PinEntry";
            }
            else if (transaction.Step == "PinEntry" && terminal["outcome"].Type != JTokenType.Null)
            {
                transaction.Stage = "Complete";
                transaction.Step = null;
                transaction.Status = (string)terminal["outcome"];
                if (transaction.Status == "Successful")
                {
                    transaction.Gratuity = transaction.Type == "Payment" ? (int)terminal["tip"] : 0;
                }
            }
        }

        private JObject TerminalJson(JObject terminal)
        {
            var self = $"{Prefix}terminal/{terminal["id"]}";
            var busy = Transactions.Any(t => t.TerminalId.ToString() == (string)terminal["id"] && !t.Finished);
            return new JObject
            {
                ["terminalId"] = terminal["id"],
                ["pos"] = terminal["pos"],
                ["manufacturer"] = terminal["manufacturer"],
                ["terminalStatus"] = busy ? "Busy" : "Available",
                ["terminalName"] = terminal["name"],
                ["serialNumber"] = terminal["serial"],
                ["_links"] = Links(("self", self), ("transaction", self + "/transaction"))
            };
        }

        private JObject TransactionJson(Transaction transaction)
        {
            var self = $"{Prefix}terminal/{transaction.TerminalId}/transaction/{transaction.Id}";
            return new JObject
            {
                ["terminalId"] = transaction.TerminalId,
                ["amount"] = transaction.Amount,
                ["currencyCode"] = transaction.Currency,
                ["transactionType"] = transaction.Type,
                ["transactionStage"] = transaction.Stage,
                ["transactionStatus"] = transaction.Status,
                ["transactionCurrentStep"] = transaction.Step,
                ["transactionDateTime"] = transaction.DateTime,
                ["amountCashback"] = transaction.Cashback,
                ["amountGratuity"] = transaction.Gratuity,
                ["finalTransactionAmount"] = transaction.Final,
                ["_links"] = Links(("self", self), ("ticket", self + "/ticket"))
            };
        }

        private static JObject Receipt(Transaction transaction, JObject terminal, string copy)
        {
            string Money(int? minorUnits) => $"{transaction.Currency} {(minorUnits ?? 0) / 100m:0.00}";
            var merchant = terminal["merchant"].Values<string>().ToList();
            return new JObject
            {
                ["merchantNames"] = new JArray(merchant.First()),
                ["merchantAddresses"] = new JArray(merchant.Skip(1)),
                ["terminalId"] = terminal["serial"],
                ["dateTime"] = transaction.DateTime.ToString("dd/MM/yyyy HH:mm"),
                ["transactionNumber"] = transaction.Number.ToString("D6"),
                ["transactionType"] = transaction.Type.ToUpperInvariant(),
                ["message"] = transaction.Status.ToUpperInvariant(),
                ["amount"] = Money(transaction.Amount),
                ["cashBackAmount"] = Money(transaction.Cashback),
                ["tipAmount"] = Money(transaction.Gratuity),
                ["finalAmount"] = Money(transaction.Final),
                ["finalMessages"] = new JArray(copy)
            };
        }

        private static JObject Links(params (string name, string href)[] links)
        {
            return new JObject(links.Select(link => new JProperty(link.name, new JObject { ["href"] = link.href })));
        }

        private static Dictionary<string, string> ReadMultipartForm(HttpListenerRequest request)
        {
            var boundary = "--" + request.ContentType.Split(new[] { "boundary=" }, StringSplitOptions.None).Last().Trim('"');
            var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            var form = new Dictionary<string, string>();
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var name = headerEnd < 0 ? null : System.Text.RegularExpressions.Regex.Match(part.Substring(0, headerEnd), "name=\"?([^\";\r\n]+)").Groups[1].Value;
                if (!string.IsNullOrEmpty(name))
                {
                    form[name] = part.Substring(headerEnd + 4).TrimEnd('\r', '\n');
                }
            }
            return form;
        }

        private static void Answer(HttpListenerResponse response, int status, object content)
        {
            response.StatusCode = status;
            if (content is JToken)
            {
                response.ContentType = "application/json";
            }
            var data = Encoding.UTF8.GetBytes(content.ToString());
            response.ContentLength64 = data.Length;
            response.OutputStream.Write(data, 0, data.Length);
        }
    }
}
