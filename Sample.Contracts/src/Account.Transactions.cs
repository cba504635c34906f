/*
 * Adjusts an account's balance in place: crediting adds the amount, withdrawing subtracts it.
 */
namespace Sample.Contracts
{
    public partial class Account : IAccount
    {
        public void CreditAccount(double amount)
        {

            this._accountBalance += amount;
        }

        public void WithdrawCash(double amount)
        {
            this._accountBalance -= amount;
        }
    }
}
