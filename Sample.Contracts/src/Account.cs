/*
 * Holds an account's number, name and balance in three fields that plain properties read and
 * write, while the transaction methods on the same partial class change the balance field
 * directly. The no-argument constructor leaves number and name null and the balance at zero.
 */
namespace Sample.Contracts
{
    public partial class Account : IAccount
    {
        string _accountNumber;
        string _accountName;
        double _accountBalance;

        public string AccountNumber
        {
            get { return _accountNumber; }
            set { _accountNumber = value; }
        }
        public string AccountName
        {
            get { return _accountName; }
            set { _accountName = value; }
        }
        public double AccountBalance
        {
            get { return _accountBalance; }
            set { _accountBalance = value; }
        }

        public Account()
        {

        }
        /// <summary>
        /// Stores the arguments as given, so a caller can open an account with any starting
        /// balance.
        /// </summary>
        public Account(string accountNumber, string accountName, double initialBalance)
        {
            _accountNumber = accountNumber;
            _accountName = accountName;
            _accountBalance = initialBalance;
        }

    }
}
