/*
 * Stores accounts keyed by their account number, so a string index finds an account through the
 * base KeyedCollection lookup. The added int indexer returns accounts by insertion position.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Sample.Contracts
{
    [Serializable()]
    public class KeyedByAccountNumberCollection : KeyedCollection<string, Account>
    {
        protected override string GetKeyForItem(Account item)
        {
            // KeyedCollection itself stores an item with a null key unkeyed, so refuse it here.
            if (item.AccountNumber == null)
                throw new ArgumentNullException("item", "An account needs an account number.");
            // Adding a second account with an equal number makes Add throw ArgumentException.
            return item.AccountNumber;
        }

        public Account this[int index]
        {
            get
            {
                // Casting to IList reaches the base positional indexer instead of calling this one
                // again; index 0 is the first account added.
                return (this as System.Collections.Generic.IList<Account>)[index];
            }
        }
    }
}
