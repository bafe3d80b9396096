/*
 * Checks that a TransactionTradeMsg carrying one fill survives protobuf-net serialisation. Its
 * identifiers, symbol, volume, price and execution time must come back intact.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Flight.Base;
using ProtoBuf;
using Xunit;

public class TransactionTradeMsgProtoTests
{
    [Fact]
    public void FillListSurvivesAProtobufRoundTrip()
    {
        var msg = new TransactionTradeMsg
        {
            MsgType = TradeMsgType.TransactionInfo, IsLast = true,
            Data = new List<TransactionInfo> { new TransactionInfo { ExecutionID = "T1", OrderID = "O1", Symbol = "rb2405", Volume = 2, Price = 3650, ExecutionTime = new DateTime(2024, 3, 1, 9, 30, 0) } },
        };
        var ms = new MemoryStream();
        Serializer.Serialize(ms, msg);
        // The stream is rewound after writing. Without this, Deserialize would start reading at
        // the end of the bytes just written.
        ms.Position = 0;
        var back = Serializer.Deserialize<TransactionTradeMsg>(ms).Data[0];

        Assert.Equal(("T1", "O1", "rb2405", 2, 3650.0), (back.ExecutionID, back.OrderID, back.Symbol, back.Volume, back.Price));
        Assert.Equal(new DateTime(2024, 3, 1, 9, 30, 0), back.ExecutionTime);
    }
}
