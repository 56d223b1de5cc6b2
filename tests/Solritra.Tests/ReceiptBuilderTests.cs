/*
 * Builds one slip from a merchant receipt and one from a customer receipt, then checks that the
 * slips come out in the order they were added. A transaction number made only of whitespace leaves
 * no line on its slip.
 */
using System.Linq;
using Resto.Front.Api.Solritra;
using SOLRITRA.Integration.BLL;
using Xunit;

namespace Solritra.Tests
{
    public class ReceiptBuilderTests
    {
        [Fact]
        public void GivesOneSlipPerReceiptInOrderAndLeavesOutABlankTransactionNumber()
        {
            var slips = ReceiptBuilder.Create()
                .AddReceipt(new MerchantReceipt { MerchantNames = new[] { "Merchant copy" }, TransactionNumber = "T-42" }, ReceiptType.Merchant)
                .AddReceipt(new CustomerReceipt { MerchantNames = new[] { "Customer copy" }, TransactionNumber = " " }, ReceiptType.Customer)
                .Build();

            Assert.Equal(2, slips.Length);
            Assert.Equal("Merchant copy", slips[0].Doc.Elements().First().Value);
            Assert.Equal("Customer copy", slips[1].Doc.Elements().First().Value);
            Assert.Contains(slips[0].Doc.Elements(), e => e.Value == "T-42");
            // The two receipts set only names and a transaction number, so the customer slip's one
            // missing element is the blank number's line.
            Assert.Equal(slips[0].Doc.Elements().Count() - 1, slips[1].Doc.Elements().Count());
        }
    }
}
