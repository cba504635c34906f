/*
 * Contract for fetching one quote for each requested stock symbol.
 */
namespace thinktecture.ProxyModel.Test
{
    public interface IStockService
    {
        StockQuote[] GetStockQuotes(string[] symbols);
    }
}
