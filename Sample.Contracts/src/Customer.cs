/*
 * Describes a customer: identity, login, entry date, personal details and an account collection
 * keyed by account number. The scalar properties read and write their backing fields directly.
 * Accounts has only a getter and creates its collection on first read, so callers add and remove
 * accounts through that single instance.
 */
using System;

namespace Sample.Contracts
{
    [Serializable()]
    public partial class Customer : ICustomer
    {
        int _customerId;
        string _customerLogin;
        string _firstName;
        string _lastName;
        Genre _genre;
        DateTime _entryDate;

        /// <summary>
        /// Stays null until Accounts is first read, including after a customer is deserialized with
        /// no collection stored.
        /// </summary>
        KeyedByAccountNumberCollection _accounts;

        public Customer()
        {

        }
        /// <summary>
        /// Leaves the id, login and entry date at their defaults: 0, null and DateTime.MinValue.
        /// </summary>
        public Customer(string firstName, string lastName, Genre genre)
        {
            _firstName = firstName;
            _lastName = lastName;
            _genre = genre;
        }
        public int CustomerId
        {

            get { return _customerId; }
            set { _customerId = value; }
        }
        public KeyedByAccountNumberCollection Accounts
        {

            get
            {
                // Creating the collection lazily means every read after the first returns the same
                // object.
                if (_accounts == null)
                {
                    _accounts = new KeyedByAccountNumberCollection();

                }
                return _accounts;
            }
        }

        public DateTime EntryDate
        {
            get { return _entryDate; }
            set { _entryDate = value; }
        }

        public string CustomerLogin
        {
            get { return _customerLogin; }
            set { _customerLogin = value; }
        }
        public string FirstName
        {
            get { return _firstName; }
            set { _firstName = value; }
        }
        public string LastName
        {
            get { return _lastName; }
            set { _lastName = value; }
        }
        public Genre Genre
        {
            get { return _genre; }
            set { _genre = value; }
        }
    }
}
