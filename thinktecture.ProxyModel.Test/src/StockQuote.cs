using System;

namespace thinktecture.ProxyModel.Test
{
    /// <summary>
    /// One symbol's prices at a point in time, as returned by IStockService.GetStockQuotes.
    /// </summary>
    [Serializable()]
    public class StockQuote
    {
        public string Symbol;
        public DateTime Date;
        public double Last;
        public double Change;
        public double High;
        public double Low;
    }
}
