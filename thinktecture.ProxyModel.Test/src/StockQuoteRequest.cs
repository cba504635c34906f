/*
 * XML request body that carries the symbols as Symbol items inside a symbols wrapper, under a
 * fixed root namespace.
 */
using System;
using System.Xml.Serialization;

namespace thinktecture.ProxyModel.Test
{
    [Serializable()]
    [XmlRoot(Namespace="http://stockservice.contoso.com/wse/samples/2003/06")]
    public class StockQuoteRequest
    {
        [XmlArray("symbols")]
        [XmlArrayItem("Symbol")]
        public string[] Symbols;
    }
}
