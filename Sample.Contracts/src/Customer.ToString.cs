/*
 * Renders a customer as a multi-line text report: a customer block, a personal block, then one
 * indented block per account, each closed by a dashed separator. Labels and values are formatted
 * with the current UI culture, so number output can vary between machines.
 */
using System.Text;

namespace Sample.Contracts
{
    public partial class Customer
    {
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("-=~ Customer Info ~=-");
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "CustomerId: {0}", this.CustomerId));
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "CustomerLogin: {0}", this.CustomerLogin));
            // ToLongDateString formats with the thread's current culture, not the UI culture
            // passed to Format.
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "EntryDate: {0}", this.EntryDate.ToLongDateString()));

            sb.AppendLine("-=~ Personal Info ~=-");
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "FirstName: {0}", this.FirstName));
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "LastName: {0}", this.LastName));
            sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "Genre: {0}", this.Genre));

            sb.AppendLine("\t-=~ Accounts Info ~=-");

            // Reading Accounts creates an empty collection on first use, so a customer without
            // accounts prints only the accounts header.
            foreach (Account account in this.Accounts)
            {
                sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "\tAccount Name: {0}", account.AccountName));
                sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "\tAccount Number: {0}", account.AccountNumber));
                // The dollar sign is appended after the value; for example, a balance of 12.5
                // prints as "Balance: 12.5$" under an English culture.
                sb.AppendLine(string.Format(System.Globalization.CultureInfo.CurrentUICulture, "\tBalance: {0}$", account.AccountBalance));
                sb.AppendLine("\t-----------------------");
            }

            return sb.ToString();
        }


    }
}
