/*
 * Checks that a SendOrderArg keeps every field set here through a protobuf-net serialize and
 * deserialize over one memory stream, and that a TradePersonConfig holding one account with Id "0"
 * gets its window size back after an XmlSerializer round trip through a string.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Flight.Base;
using ProtoBuf;
using Xunit;

public class SendOrderArgProtoTests
{
    [Fact]
    public void OrderArgSurvivesAProtobufRoundTrip()
    {
        var arg = new SendOrderArg
        {
            Symbol = "rb2405", Exchange = Exchange_F.SHFE, OrderSide = OrderSide.Sell, Price = 3650.5, Quantity = 3,
            OrderType = OrderType.MKT, Offset = Offset.Close, ParentOrderID = "p1", OrderCommand = OrderCommand.FAK,
            BrokerAccount = new BrokerAccount("9999", 2, "acc1"),
        };
        var ms = new MemoryStream();
        Serializer.Serialize(ms, arg);
        // Serialize leaves the stream at its end, so it must be rewound; otherwise Deserialize
        // reads nothing and returns an object with default fields.
        ms.Position = 0;
        var back = Serializer.Deserialize<SendOrderArg>(ms);

        Assert.Equal(("rb2405", Exchange_F.SHFE, OrderSide.Sell, 3650.5, 3), (back.Symbol, back.Exchange, back.OrderSide, back.Price, back.Quantity));
        Assert.Equal((OrderType.MKT, Offset.Close, "p1", OrderCommand.FAK), (back.OrderType, back.Offset, back.ParentOrderID, back.OrderCommand));
        // The deserialized account is a new instance, so this passes only through BrokerAccount's
        // own equality, not through reference identity.
        Assert.Equal(arg.BrokerAccount, back.BrokerAccount);
    }

    [Fact]
    public void PersonConfigReadsBackItsSavedAccountZero()
    {
        // As Jalsavan.Sdk's XmlConfigPersister saves and loads users/TradePersonConfig.xml.
        var serializer = new XmlSerializer(typeof(TradePersonConfig));
        var xml = new StringWriter();
        serializer.Serialize(xml, new TradePersonConfig { Accounts = new List<AccountConfig> { new AccountConfig { Id = "0", WindowSize = "800,600" } } });

        var back = (TradePersonConfig)serializer.Deserialize(new StringReader(xml.ToString()));

        // Single fails the test if no account with Id "0" came back, or if more than one did.
        Assert.Equal("800,600", back.Accounts.Single(a => a.Id == "0").WindowSize);
    }
}
