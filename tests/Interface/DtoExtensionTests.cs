/*
 * Checks that Security, Period and Block survive a ToDto/ToModel round trip through protobuf
 * serialisation. It also checks that the bad sentinels turn into null DTOs and come back as the
 * same sentinel instances.
 */
using System.IO;
using Privotec.Core;
using Privotec.Interface.Rpc;
using ProtoBuf;
using Xunit;

public class DtoExtensionTests
{
    private static T OverTheWire<T>(T dto)
    {
        var ms = new MemoryStream();
        Serializer.Serialize(ms, dto);
        // The stream must be rewound; otherwise Deserialize would start reading at the end of the
        // written data.
        ms.Position = 0;
        return Serializer.Deserialize<T>(ms);
    }

    [Fact]
    public void SecurityPeriodAndBlockSurviveTheRpcRoundTrip()
    {
        var security = new Security("USHA", "600000");
        Assert.Equal(security, OverTheWire(security.ToDto()).ToModel());

        var period = new Period(0x4001, "day");
        var back = OverTheWire(period.ToDto()).ToModel();
        // Compares the id and name rather than the Period objects themselves.
        Assert.Equal((period.Id(), "day"), (back.Id(), back.name));

        var block = OverTheWire(new Block(7, "favourites").ToDto()).ToModel();
        Assert.Equal((7, "favourites"), (block.id, block.name));
    }

    [Fact]
    public void BadValuesComeBackAsTheBadSentinels()
    {
        Assert.Null(Security.BadSecurity.ToDto());
        Assert.Same(Security.BadSecurity, ((SecurityDto)null).ToModel());
        Assert.Null(Period._bad_value.ToDto());
        // A null DTO comes back as the very sentinel instance, not as an equal copy.
        Assert.Same(Period._bad_value, Period._bad_value.ToDto().ToModel());
        // Null passes through both conversions as null.
        Assert.Null(((Block)null).ToDto().ToModel());
    }
}
