/*
 * Serializes the quotes as repeated StockQuote elements without a wrapping array element.
 */
using System;
using System.Xml.Serialization;
namespace thinktecture.ProxyModel.Test
{
    [Serializable()]
    public class StockQuotes
    {
        [XmlElement("StockQuote")]
        public StockQuote[] Quotes;
    }
}
