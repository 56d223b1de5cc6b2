// Stand-in for the SOLRITRA cloud API: a transaction as the stand-in keeps it; amounts in minor units.

using System;
using Newtonsoft.Json.Linq;

namespace SolritraApi
{
    public class Transaction
    {
        public Guid Id { get; set; }

        public Guid TerminalId { get; set; }

        public int Number { get; set; }

        public string Type { get; set; }

        public int Amount { get; set; }

        public string Currency { get; set; }

        public int? Cashback { get; set; }

        /// <summary>
        /// The items as the request sent them.
        /// </summary>
        public JToken Items { get; set; }

        public string Stage { get; set; }

        public string Step { get; set; }

        public string Status { get; set; }

        public int? Gratuity { get; set; }

        /// <summary>
        /// Amount, tip and cashback of a successful transaction; none otherwise.
        /// </summary>
        public int? Final => Gratuity + Amount + (Cashback ?? 0);

        public DateTime DateTime { get; set; }

        public bool Finished => Stage == "Complete";
    }
}
