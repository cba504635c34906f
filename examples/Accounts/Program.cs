using System;
using Sample.Contracts;

namespace AccountsExample
{
    /// <summary>
    /// Builds a customer with two accounts, credits one, withdraws from the other, finds one by its
    /// number and prints the customer's summary.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Customer customer = new Customer("Ada", "Lovelace", Genre.Female);
            customer.CustomerId = 1;
            customer.CustomerLogin = "ada";
            customer.EntryDate = new DateTime(2026, 12, 1);
            customer.Accounts.Add(new Account("100-01", "Checking", 250));
            customer.Accounts.Add(new Account("100-02", "Savings", 1000));

            customer.Accounts["100-01"].CreditAccount(50);
            customer.Accounts[1].WithdrawCash(200);

            Console.WriteLine("Found by number 100-02: " + customer.Accounts["100-02"].AccountName);
            Console.Write(customer);
        }
    }
}
