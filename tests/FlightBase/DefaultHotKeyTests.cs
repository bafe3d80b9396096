using Flight.Base;
using Xunit;

public class DefaultHotKeyTests
{
    [Fact]
    public void DefaultsComeFromTheHotkeyAttributes()
    {
        var config = MyHotKeyModel.CreatDefaultHotKeyConfig().HotKeyConfig;
        Assert.Equal("Alt+Z", config.BossKey.Value);
        Assert.Equal("Ctrl+W", config.FullScreenDisplay.Value);
        Assert.Equal("Esc(Backspace)", config.GroupReturnBackList.Value);
        // a trade key the trade windows also name: its default is found under its own name
        Assert.Equal("空格", config.TradeMainWindowVisible.Value);
        Assert.Equal("Ctrl+Shift+A", config.TradeEmbedded.Value);
    }
}
