/*
 * Symbols serialize as repeated Symbol elements directly under a namespaced root, with no wrapper.
 */
using System;
using System.Xml.Serialization;

namespace thinktecture.ProxyModel.Test
{
    [Serializable()]
    [XmlRoot(Namespace="http://stockservice.contoso.com/wse/samples/2003/06")]
    public class StockSymbols
    {
        [XmlElement("Symbol")]
        public string[] Symbols;
    }
}
