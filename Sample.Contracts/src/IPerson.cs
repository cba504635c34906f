/*
 * Name and Genre properties shared by person types such as ICustomer.
 */
namespace Sample.Contracts
{
    public interface IPerson
    {
        string FirstName { get; set; }
        string LastName { get; set; }
        Genre Genre { get; set; }
    }
}
