/*
 * Serializable data holder carrying a SilentPay flag and a TransactionDTO for a payment.
 */
using System;
using SOLRITRA.Integration.BLL;

namespace Resto.Front.Api.Solritra
{
    [Serializable]
    public class PaymentAdditionalData
    {
        public bool SilentPay { get; set; }

        public TransactionDTO Transaction { get; set; }
    }
}
