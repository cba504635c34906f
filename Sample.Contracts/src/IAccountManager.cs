/*
 * Operations keyed by customer login: fetch a customer's details, read one balance, and credit an
 * account, reporting success.
 */
namespace Sample.Contracts
{
    public interface IAccountManager
    {
        Customer GetCustomerDetails(string customerLogin);
        double GetAccountBalance(string customerLogin, string accountNumber);
        bool CreditAccount(string customerLogin, string accountNumber, double amount);
    }
}
