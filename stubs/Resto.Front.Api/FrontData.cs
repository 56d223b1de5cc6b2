// Stand-in for the front (point-of-sale) program: its own data, as it hands it to plug-ins. Orders are
// immutable snapshots.

using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;

namespace Resto.Front.Api
{
    public class Order : IOrder
    {
        public Order(Guid id, int number, IReadOnlyList<IOrderItem> items, IReadOnlyList<IPaymentItem> donations)
        {
            Id = id;
            Number = number;
            Items = items;
            Donations = donations;
        }

        public Guid Id { get; }

        public int Number { get; }

        public decimal FullSum => Items.OfType<IOrderProductItem>().Sum(i => i.Price * i.Amount);

        public IReadOnlyList<IOrderItem> Items { get; }

        public IReadOnlyList<IPaymentItem> Donations { get; }

        /// <summary>
        /// A new snapshot with the donation added; this one stays as it was.
        /// </summary>
        public Order WithDonation(IPaymentItem donation) => new Order(Id, Number, Items, Donations.Concat(new[] { donation }).ToList());
    }

    public class OrderProductItem : IOrderProductItem
    {
        public IProduct Product { get; set; }

        public decimal Amount { get; set; }

        public decimal Price { get; set; }
    }

    public class Product : IProduct
    {
        public string Name { get; set; }
    }

    public class PaymentType : IPaymentType
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    public class DonationType : IDonationType
    {
        public string Name { get; set; }

        public IReadOnlyList<IPaymentType> PaymentTypes { get; set; }
    }

    public class PaymentItem : IPaymentItem
    {
        public IPaymentType Type { get; set; }

        public decimal Sum { get; set; }

        public IPaymentItemAdditionalData AdditionalData { get; set; }
    }

    public class PaymentDataContext : IPaymentDataContext
    {
        public string CustomData { get; set; }

        public string GetCustomData() => CustomData;
    }

    /// <summary>
    /// A user of the front; authenticating by the user's pin gives the user as credentials.
    /// </summary>
    public class User : IUser, ICredentials
    {
    }
}
