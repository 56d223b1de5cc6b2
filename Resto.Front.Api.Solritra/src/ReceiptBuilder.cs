/*
 * Fluent builder that collects terminal receipts together with a ReceiptType and turns each one
 * into a ReceiptSlip whose XML document lays out merchant, card and amount fields as printable
 * lines. Callers chain AddReceipt calls and then call Build, which returns one slip per added
 * receipt in the order they were added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Cheques;

namespace Resto.Front.Api.Solritra
{
    class ReceiptBuilder
    {
        private class ReceiptCollectionItem
        {
            public SOLRITRA.Integration.Interfaces.IReceipt Receipt { get; set; }
            public ReceiptType Type { get; set; }
        }

        /// <summary>
        /// Nothing removes items, so calling Build again returns slips for every receipt added so
        /// far, in insertion order.
        /// </summary>
        List<ReceiptCollectionItem> receipts = new List<ReceiptCollectionItem>();

        public ReceiptBuilder() { }

        public static ReceiptBuilder Create() => new ReceiptBuilder();

        public ReceiptBuilder AddReceipt(SOLRITRA.Integration.Interfaces.IReceipt val, ReceiptType type)
        {
            receipts.Add(new ReceiptCollectionItem() { Receipt = val, Type = type });
            return this;
        }

        public ReceiptSlip[] Build()
        {
            // Element order here is the printed order: merchant names and addresses, a separator
            // line element, then one left-aligned line per field, the issuer right-aligned and the
            // final messages centered. XElement ignores null content, so a blank TransactionNumber
            // produces no line at all, while other empty fields still produce empty elements.
            // MerchantNames, MerchantAddresses and FinalMessages must be non-null, because Select
            // on null throws.
            return receipts.Select(item => new ReceiptSlip()
            {
                Doc = new XElement("doc",
                    item.Receipt.MerchantNames.Select(s => new XElement("left", s)),
                    item.Receipt.MerchantAddresses.Select(s => new XElement("left", s)),
                    new XElement("line"),
                    new XElement("left", item.Receipt.DateTime),
                    new XElement("left", item.Receipt.ApplicationId),
                    new XElement("left", item.Receipt.TerminalId),
                    new XElement("left", item.Receipt.MerchantId),
                    new XElement("left", item.Receipt.PanSequenceNumber),
                    new XElement("left", item.Receipt.StartDate),
                    new XElement("left", item.Receipt.ExpiryDate),
                    new XElement("left", item.Receipt.Message),
                    new XElement("right", item.Receipt.IssuerName),
                    string.IsNullOrWhiteSpace(item.Receipt.TransactionNumber)
                        ? null
                        : new XElement("left", item.Receipt.TransactionNumber),
                    new XElement("left", item.Receipt.TransactionType),
                    new XElement("left", item.Receipt.DataSource),
                    new XElement("left", item.Receipt.CvmResult),
                    new XElement("left", item.Receipt.Amount),
                    new XElement("left", item.Receipt.CashbackAmount),
                    new XElement("left", item.Receipt.TipAmount),
                    new XElement("left", item.Receipt.FinalAmount),
                    item.Receipt.FinalMessages.Select(s => new XElement("center", s))
                )
            }).ToArray();
        }
    }
}
