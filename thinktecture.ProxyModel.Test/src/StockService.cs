/*
 * Builds one made-up quote per symbol from random prices, in input order; deriving from
 * MarshalByRefObject lets remoting call it by reference.
 */
using System;
using System.Collections.Generic;

namespace thinktecture.ProxyModel.Test
{
    public sealed class StockService : MarshalByRefObject, IStockService
    {
        public StockService()
        {
        }

        public StockQuote[] GetStockQuotes(string[] symbols)
        {
            List<StockQuote> quotes = new List<StockQuote>();
            Random random = new Random();

            foreach (string symbol in symbols)
            {
                StockQuote quote = new StockQuote();
                // Last falls in [0, 100), and High is always 10 above it.
                double lastPrice = random.NextDouble() * 100;

                quote.Symbol = symbol;
                quote.Date = DateTime.Now;
                quote.Last = lastPrice;
                quote.Change = random.NextDouble() * 10;
                quote.High = lastPrice + 10;
                // Low is clamped at zero, so Last 7.5 gives 0 and Last 42 gives 32.
                quote.Low = (lastPrice - 10) > 0 ? lastPrice - 10 : 0;

                quotes.Add(quote);
            }

            return quotes.ToArray();
        }
    }
}
