/*
 * Checks the Sample.Contracts types: an account's balance arithmetic, the text a customer's
 * ToString produces, and lookup and uniqueness in a customer's account collection.
 */
using System;
using Sample.Contracts;
using Xunit;

namespace BackEnd.Tests
{
    public class SampleContractsTests
    {
        [Fact]
        public void CreditAddsToTheBalanceAndWithdrawTakesFromIt()
        {
            Account account = new Account("100-01", "Checking", 100);

            account.CreditAccount(50);
            account.WithdrawCash(30);

            // 100 credited 50 gives 150, and 30 withdrawn leaves 120.
            Assert.Equal(120, account.AccountBalance);
        }

        [Fact]
        public void SummaryHoldsTheCustomerAndABlockPerAccount()
        {
            Customer customer = new Customer("Ada", "Lovelace", Genre.Female);
            customer.CustomerId = 7;
            customer.CustomerLogin = "ada";
            customer.Accounts.Add(new Account("100-01", "Checking", 300));
            customer.Accounts.Add(new Account("100-02", "Savings", 800));

            string summary = customer.ToString();

            Assert.Contains("CustomerId: 7", summary);
            Assert.Contains("CustomerLogin: ada", summary);
            Assert.Contains("FirstName: Ada", summary);
            Assert.Contains("LastName: Lovelace", summary);
            Assert.Contains("Genre: Female", summary);
            // Each account block is three tab-indented lines joined by Environment.NewLine, with
            // the balance followed by $, so any change of order, indent or line ending fails this.
            Assert.Contains("\tAccount Name: Checking" + Environment.NewLine + "\tAccount Number: 100-01" + Environment.NewLine + "\tBalance: 300$", summary);
            Assert.Contains("\tAccount Name: Savings" + Environment.NewLine + "\tAccount Number: 100-02" + Environment.NewLine + "\tBalance: 800$", summary);
        }

        [Fact]
        public void AccountsAreFoundByNumberAndPositionAndNeedAUniqueNumber()
        {
            Customer customer = new Customer();
            Account checking = new Account("100-01", "Checking", 0);
            Account savings = new Account("100-02", "Savings", 0);
            customer.Accounts.Add(checking);
            customer.Accounts.Add(savings);

            // A string index finds an account by its number, and an int index finds it by the
            // order it was added in.
            Assert.Same(savings, customer.Accounts["100-02"]);
            Assert.Same(checking, customer.Accounts[0]);
            Assert.Throws<ArgumentException>(() => customer.Accounts.Add(new Account("100-01", "Copy", 0)));
            // An account built with no arguments is refused with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => customer.Accounts.Add(new Account()));
            // Neither refused add changed the collection.
            Assert.Equal(2, customer.Accounts.Count);
        }
    }
}
