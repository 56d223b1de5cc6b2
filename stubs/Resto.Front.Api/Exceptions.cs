// Stand-in for the front (point-of-sale) program's API, which no package registry serves: the
// types the plug-in names, with the members it calls.

using System;

namespace Resto.Front.Api.Exceptions
{
    /// <summary>
    /// The front's licence does not cover the plug-in's module.
    /// </summary>
    public class LicenseRestrictionException : Exception
    {
        public LicenseRestrictionException(string message) : base(message)
        {
        }
    }

    public class PaymentSystemRegistrationException : Exception
    {
        public PaymentSystemRegistrationException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Thrown by a payment system to make the front treat the payment action as failed.
    /// </summary>
    public class PaymentActionFailedException : Exception
    {
        public PaymentActionFailedException(string message) : base(message)
        {
        }
    }

    public class AuthenticationException : Exception
    {
        public AuthenticationException(string message) : base(message)
        {
        }
    }
}
