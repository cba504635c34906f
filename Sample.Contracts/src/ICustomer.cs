/*
 * Customer contract extending IPerson with an id, a login, an entry date and an account collection
 * with no setter.
 */
using System;

namespace Sample.Contracts
{
    public interface ICustomer : IPerson
    {
        int CustomerId { get; set; }

        KeyedByAccountNumberCollection Accounts { get; }

        DateTime EntryDate { get; set; }

        string CustomerLogin { get; set; }

    }
}
