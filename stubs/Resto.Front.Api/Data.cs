// Stand-in for the front (point-of-sale) program's API, which no package registry serves: the
// types the plug-in names, with the members it calls.

using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;

namespace Resto.Front.Api.Data.Cheques
{
    /// <summary>
    /// A document for the receipt printer.
    /// </summary>
    public class ReceiptSlip
    {
        public XElement Doc { get; set; }
    }
}

namespace Resto.Front.Api.Data.Common
{
    public interface IUser
    {
    }
}

namespace Resto.Front.Api.Data.Orders
{
    public interface IOrder
    {
        Guid Id { get; }

        int Number { get; }

        decimal FullSum { get; }

        IReadOnlyList<IOrderItem> Items { get; }

        IReadOnlyList<IPaymentItem> Donations { get; }
    }

    public interface IOrderItem
    {
    }

    public interface IOrderProductItem : IOrderItem
    {
        IProduct Product { get; }

        decimal Amount { get; }

        decimal Price { get; }
    }

    public interface IProduct
    {
        string Name { get; }
    }
}

namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale
    {
    }
}

namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentType
    {
        Guid Id { get; }

        string Name { get; }
    }

    public interface IPaymentItem
    {
        IPaymentType Type { get; }

        decimal Sum { get; }
    }

    public interface IDonationType
    {
        string Name { get; }

        IReadOnlyList<IPaymentType> PaymentTypes { get; }
    }

    /// <summary>
    /// What the front hands a payment system about a payment: the custom data stored with it.
    /// </summary>
    public interface IPaymentDataContext
    {
        string GetCustomData();
    }

    public interface IPaymentItemAdditionalData
    {
    }

    /// <summary>
    /// Additional data of a payment item of an external payment system.
    /// </summary>
    public class ExternalPaymentItemAdditionalData : IPaymentItemAdditionalData
    {
        public string CustomData { get; set; }
    }
}

namespace Resto.Front.Api.Data.Security
{
    /// <summary>
    /// Proof that a user has authenticated, handed to operations that need rights.
    /// </summary>
    public interface ICredentials
    {
    }
}
