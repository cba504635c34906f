/*
 * Marks a person's Genre; Customer's report prints it by member name.
 */
namespace Sample.Contracts
{
    public enum Genre
    {
        Male,
        Female
    }
}
