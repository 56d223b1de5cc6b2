// Stand-in for the SOLRITRA cloud API and its OAuth 2 sign-in, a server that commands card terminals:
// it answers the API on this machine, with the terminals of terminals.json beside it.

using System;
using System.Threading;

namespace SolritraApi
{
    public static class Program
    {
        /// <summary>
        /// Options: --prefix URL (default http://localhost:5080/), --client ID:SECRET and
        /// --user NAME:PASSWORD (each may repeat), --token-lifetime SECONDS (default 3600).
        /// </summary>
        public static void Main(string[] args)
        {
            var server = new SolritraApiServer();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                var value = args[i + 1];
                var pair = value.Split(new[] { ':' }, 2);
                switch (args[i])
                {
                    case "--prefix":
                        server.Prefix = value;
                        break;
                    case "--client":
                        server.Clients[pair[0]] = pair[1];
                        break;
                    case "--user":
                        server.Users[pair[0]] = pair[1];
                        break;
                    case "--token-lifetime":
                        server.TokenLifetime = int.Parse(value);
                        break;
                    default:
                        throw new ArgumentException("Unknown option " + args[i]);
                }
            }

            server.Start();
            Console.WriteLine($"SOLRITRA API stand-in listening on {server.Prefix}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
