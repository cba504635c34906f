/*
 * Read-write contract for an account's number, name and balance, implemented by Account.
 */
namespace Sample.Contracts
{
    public interface IAccount
    {
        string AccountNumber { get; set; }
        string AccountName { get; set; }
        double AccountBalance { get; set; }
    }
}
