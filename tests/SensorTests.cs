using Xunit;

/// <summary>A power meter in cycling mode, through the ANT+ stand-in.</summary>
public class PowerMeterTests : RaceWorld
{
    [Fact]
    public void APowerMeterRidesAtTheSpeedOfItsPower()
    {
        Settings(("strideType", 5));
        Do("ant stick on", "ant power 200 80");
        Load("Track100");
        Do("wait 3");
        Assert.True(Niv.depart_donne);
        Assert.Equal(Preferences.powerToSpeed(200f) / 3.6f, Sensor.valeurSpeed, 1);
        NoErrors();
    }
}
