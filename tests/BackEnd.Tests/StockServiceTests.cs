/*
 * Tests StockService and its XML messages: quotes fetched through a TCP remoting proxy, price
 * rules checked over many generated symbols, and the element names and serialize-deserialize round
 * trip of StockSymbols, StockQuoteRequest and StockQuotes.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Xml.Linq;
using System.Xml.Serialization;
using thinktecture.ProxyModel.Test;
using Xunit;

namespace BackEnd.Tests
{
    public class StockServiceTests
    {
        /// <summary>
        /// StockSymbols and StockQuoteRequest are written in this namespace, while StockQuotes and
        /// its quotes are unqualified.
        /// </summary>
        private const string StockNamespace = "http://stockservice.contoso.com/wse/samples/2003/06";

        [Fact]
        public void QuotesCrossARemotingProxyOnePerSymbolInOrder()
        {
            TcpChannel channel = new TcpChannel(8766);
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                // With Singleton, every call through the proxy reaches one server object.
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(StockService), "StockService", WellKnownObjectMode.Singleton);
                IStockService service = (IStockService)Activator.GetObject(typeof(IStockService), "tcp://localhost:8766/StockService");
                string[] symbols = { "MSFT", "IBM", "ORCL" };

                StockQuote[] quotes = service.GetStockQuotes(symbols);

                // The proxy check shows the quotes really crossed the channel rather than coming
                // from a local object.
                Assert.True(RemotingServices.IsTransparentProxy(service));
                // There is one quote per symbol, in request order.
                Assert.Equal(symbols, quotes.Select(q => q.Symbol));
            }
            finally
            {
                // Unregistering frees the port and the channel registration even when an assertion
                // fails.
                ChannelServices.UnregisterChannel(channel);
            }
        }

        [Fact]
        public void EveryQuoteFollowsThePriceRules()
        {
            // 200 symbols, S0 to S199.
            string[] symbols = Enumerable.Range(0, 200).Select(i => "S" + i).ToArray();

            StockQuote[] quotes = new StockService().GetStockQuotes(symbols);

            foreach (StockQuote quote in quotes)
            {
                // The rules are: Last in [0, 100), Change in [0, 10), High = Last + 10, and Low =
                // Last - 10 clamped at 0. For example, Last 4.5 gives High 14.5 and Low 0, and
                // Last 42 gives High 52 and Low 32.
                Assert.True(quote.Last >= 0 && quote.Last < 100);
                Assert.True(quote.Change >= 0 && quote.Change < 10);
                Assert.Equal(quote.Last + 10, quote.High);
                Assert.Equal(Math.Max(quote.Last - 10, 0), quote.Low);
            }
            // With 200 quotes both sides of the clamp at 0 occur.
            Assert.Contains(quotes, q => q.Last < 10 && q.Low == 0);
            Assert.Contains(quotes, q => q.Last > 10 && q.Low > 0);
        }

        [Fact]
        public void MessagesHaveTheirShapesAndReadBackEqual()
        {
            XElement symbols = RoundTrip(new StockSymbols { Symbols = new[] { "MSFT", "IBM" } });
            XNamespace ns = StockNamespace;
            Assert.Equal(ns + "StockSymbols", symbols.Name);
            Assert.Equal(new[] { "MSFT", "IBM" }, symbols.Elements(ns + "Symbol").Select(e => e.Value));

            XElement request = RoundTrip(new StockQuoteRequest { Symbols = new[] { "MSFT", "IBM" } });
            Assert.Equal(ns + "StockQuoteRequest", request.Name);
            // The request nests its Symbol elements under a lower-case symbols element.
            Assert.Equal(new[] { "MSFT", "IBM" }, request.Element(ns + "symbols").Elements(ns + "Symbol").Select(e => e.Value));

            StockQuotes message = new StockQuotes { Quotes = new StockService().GetStockQuotes(new[] { "MSFT", "IBM" }) };
            XElement quotes = RoundTrip(message);
            Assert.Equal(XName.Get("StockQuotes"), quotes.Name);
            // Quote elements and their Symbol children are looked up with no namespace.
            Assert.Equal(new[] { "MSFT", "IBM" }, quotes.Elements("StockQuote").Select(e => e.Element("Symbol").Value));
        }

        /// <summary>
        /// Serializes the message, reads it back, and checks that the copy serializes to the same
        /// XML; returns that XML.
        /// </summary>
        private static XElement RoundTrip<T>(T message)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            string xml = Serialize(serializer, message);
            T copy = (T)serializer.Deserialize(new StringReader(xml));
            // Comparing the copy's XML with the original catches a field that serializes but does
            // not read back.
            Assert.Equal(xml, Serialize(serializer, copy));
            return XElement.Parse(xml);
        }

        private static string Serialize(XmlSerializer serializer, object message)
        {
            StringWriter writer = new StringWriter();
            serializer.Serialize(writer, message);
            return writer.ToString();
        }
    }
}
