using System.Collections.Generic;
using Flight.Base;
using Flight.BusinessModule;
using Xunit;

/// <summary>
/// The part arithmetic of a running DIY-arbitrage strategy (StrategyStateContext, as
/// DiyArbiStrategyManager builds one a strategy) and how it ends: what the slowest leg leaves to
/// send, how far the initiative leg ran ahead, and an error end that is reported once.
/// </summary>
public class DiyArbitrageStateTests
{
    private static DiyArbiStrategy Strategy() => new DiyArbiStrategy
    {
        ID = "S1", Parts = 5, BrokerAccount = new BrokerAccount("C1", 1, "7201"),
        Contract = new ArbitrageContract { Name = "rb-hc", Code = "UU1", Detail = "x", TradeStrategy = ArbitrageTradeStrategy.Sequential },
        OrderList = new List<DiyArbitrageLegOrderArg>
        {
            // the initiative leg (2 lots a part) has filled 3 parts, the passive leg (1 lot a part) 2
            new DiyArbitrageLegOrderArg { Quantity = 2, TotalFilled = 6, IsInitiative = true },
            new DiyArbitrageLegOrderArg { Quantity = 1, TotalFilled = 2 },
        },
    };

    [Fact]
    public void TheSlowestLegSetsThePartsLeftAndTheInitiativeLegsLead()
    {
        var context = new StrategyStateContext(Strategy());
        Assert.Equal(2, context.GetLeftParts());
        // one part ahead of the passive leg: 2 initiative lots
        Assert.Equal(2, context.GetInitiativeOverQuantity());
        context.UpdateInitiativeOrderQuantity(4);
        context.UpdateInitiativeOrderQuantity(0, 1);
        Assert.Equal(3, context.InitiativeOrderQuantity);
    }

    [Fact]
    public void AStrategyEndedByAnErrorReportsItOnceAndTakesNoNewState()
    {
        var strategy = Strategy();
        var context = new StrategyStateContext(strategy);
        var ends = new List<(StrategyFinishedType, string)>();
        context.OnFinished += (s, type, msg) => ends.Add((type, msg));
        context.EndStateMachine("UnNormalCancel", "rb2610被异常撤单");
        context.EndStateMachine("EndManually", StrategyFinishedType.Ended);
        context.ChangeState("StartManually", StrategyStateType.TriggerCondition);

        Assert.Equal((StrategyFinishedType.Error, "rb2610被异常撤单"), Assert.Single(ends));
        Assert.False(context.CanForward);
    }
}
