using System;
using com.dormetro.annotator;
using Xunit;

public class SettingEXTests
{
    [Fact]
    public void ValueSavedIsReadBackByANewSettingEX()
    {
        string value = Guid.NewGuid().ToString();
        new SettingEX().addSetting("SettingEXTests", value);

        Assert.Equal(value, new SettingEX().getSetting("SettingEXTests"));
        Assert.Null(new SettingEX().getSetting("SettingEXTests_never_saved"));
    }
}
