using UnityEngine;
using Xunit;

/// <summary>The rules that the mended slips broke, through the menu as the host runs it.</summary>
public class MenuSlipTests : MenuWorld
{
    [Theory]
    [InlineData("showUserInfoPanel", "hideUserInfoPanel", "userInfoPanel")]
    [InlineData("showGarminWatchPanel", "hideGarminWatchPanel", "garminWatchPanel")]
    [InlineData("createNewMultiplayerRoom", "hideSelectionPanel", "selectionPanel")]
    public void APanelThatIsShownCanBeHiddenAgain(string show, string hide, string panel)
    {
        Start();
        Do("call Interface MenuControl " + show);
        Assert.True(Shown(panel));
        Do("call Interface MenuControl " + hide);
        Assert.False(Shown(panel));
        Assert.False(Shown("playerSelectorPanel"));
    }

    [Fact]
    public void TheShareMailPanelStaysShownWhenAskedTwice()
    {
        Start();
        Do("call Interface MenuControl showShareMailPanel", "call Interface MenuControl showShareMailPanel");
        Assert.True(Shown("shareMailPanel"));
    }

    [Fact]
    public void TheSavedTreadmillAddressReachesTheSensorCheck()
    {
        PlayerPrefs.SetString("btleFTMSTreadmillAdress", "0A:1B:2C:3D:4E:5F");
        PlayerPrefs.SetInt("strideType", 10);
        Start();
        Do("call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.Equal("0A:1B:2C:3D:4E:5F", Get<SensorManager>("SensorManager").btleFTMSTreadmill);
    }

    [Fact]
    public void ANewScanDoesNotFindASensorThatIsOff()
    {
        PlayerPrefs.SetInt("strideType", 0);
        Start();
        Do("ant stick on", "ant footpod 3", "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.Equal(Preferences.SENSOR_CHECKED, Preferences.Instance.multiplayerSensorStatus);
        Do("ant off footpod", "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.NotEqual(Preferences.SENSOR_CHECKED, Preferences.Instance.multiplayerSensorStatus);
    }
}
