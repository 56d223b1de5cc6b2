/*
 * Lists the kinds of receipt, and the enum can be serialized.
 */
using System;

namespace Resto.Front.Api.Solritra
{
	[Serializable]
	internal enum ReceiptType
	{
		Merchant,
		Customer,
		Signature
	}
}
