using thinktecture.ProxyModel.Test;
using Xunit;

namespace BackEnd.Tests
{
    public class StockServiceTests
    {
        [Fact]
        public void GetStockQuotesGivesOneQuotePerSymbolInOrder()
        {
            string[] symbols = { "MSFT", "IBM", "ORCL" };

            StockQuote[] quotes = new StockService().GetStockQuotes(symbols);

            Assert.Equal(symbols, System.Array.ConvertAll(quotes, q => q.Symbol));
        }
    }
}
