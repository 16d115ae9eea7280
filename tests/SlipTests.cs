/*
 * Checks menu and race behaviours end to end through the host's commands. MenuSlipTests builds on
 * MenuWorld: each test first saves PlayerPrefs or starts a back end, then calls Start and drives
 * MenuControl and other components with Do, and asserts on shown panels, sensor status or player
 * names. RaceSlipTests builds on RaceWorld: it saves settings, loads a track directly or through
 * FootpodRace, and then inspects the player's components, the end panel flag, the target text and
 * the simulated ANT+ sensor. Preferences are always set before Start or Load, so the code that
 * reads them at startup sees them.
 */
using ANT_Managed_Library;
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
        // Every row must pass the same checks: the panel shows, hides again, and hiding does not
        // leave the player selector panel shown.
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
        // The two calls run back to back, so a show that toggled the panel would leave it hidden
        // after the second call.
        Do("call Interface MenuControl showShareMailPanel", "call Interface MenuControl showShareMailPanel");
        Assert.True(Shown("shareMailPanel"));
    }

    [Fact]
    public void TheSavedTreadmillAddressReachesTheSensorCheck()
    {
        // The address is saved before Start, so it can only reach SensorManager if the menu reads
        // it at startup or during the scan.
        PlayerPrefs.SetString("btleFTMSTreadmillAdress", "0A:1B:2C:3D:4E:5F");
        PlayerPrefs.SetInt("strideType", 10);
        Start();
        Do("call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.Equal("0A:1B:2C:3D:4E:5F", Get<SensorManager>("SensorManager").btleFTMSTreadmill);
    }

    [Fact]
    public void PlayerOneMadeWithAClientLoggedInKeepsItsName()
    {
        // The back end and the account exist before Start, so the login that follows can succeed.
        StartBackend();
        Client("ann@example.org", "secret");
        Start();
        LogInClient("ann@example.org", "secret");
        Assert.True(Preferences.Instance.windowsClientLoggedIn);
        // The player selector is clicked twice: once to reach the panel where the player is
        // created, and again after createPlayer so the new player is the one selected.
        Do("call Interface MenuControl PROCheckPreSettings", "call usersTab Button Select", "call player0 PlayerSelector selectionnePlayer",
           "type createPInputField Alice", "call settingsPanel SettingsScript createPlayer", "call player0 PlayerSelector selectionnePlayer");
        Assert.Equal("Alice", Preferences.selectedPlayerToNom(1));
        Assert.Equal("Alice", TextOf("selectedPlayerText"));
    }

    [Fact]
    public void ANewScanDoesNotFindASensorThatIsOff()
    {
        PlayerPrefs.SetInt("strideType", 0);
        Start();
        Do("ant stick on", "ant footpod 3", "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.Equal(Preferences.SENSOR_CHECKED, Preferences.Instance.multiplayerSensorStatus);
        // The footpod is switched off between the two scans, so a status still at SENSOR_CHECKED
        // would be left over from the first scan.
        Do("ant off footpod", "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.NotEqual(Preferences.SENSOR_CHECKED, Preferences.Instance.multiplayerSensorStatus);
    }
}

/// <summary>The rules that the mended slips broke, through the race as the host runs it.</summary>
public class RaceSlipTests : RaceWorld
{
    [Fact]
    public void VirtualPowerUsesTheSavedFtp()
    {
        Settings(("strideType", 1), ("HRActive", 1));
        PlayerPrefs.SetFloat("FTPValue", 300f);
        Do("ant stick on", "ant hr 150");
        Load("Track100");
        Do("wait 1");
        // The FTP is saved as the float 300 and compared with the integer 300.
        Assert.Equal(300, Player.GetComponent<VirtualPowerCalc>().ftp);
    }

    [Fact]
    public void TheEndPanelFlagFollowsThePanel()
    {
        FootpodRace("Track100");
        Do("call Interface MainMenuControl ToggleFinJeuPanel");
        Assert.True(Mmc.isShowingFinJeuPanel);
        // Toggling a second time must clear the flag and also hide the panel.
        Do("call Interface MainMenuControl ToggleFinJeuPanel");
        Assert.False(Mmc.isShowingFinJeuPanel);
        Assert.False(Shown("finJeuPanel"));
    }

    [Fact]
    public void TheMarathonTargetIsItsOwn()
    {
        PlayerPrefs.SetFloat("FTPValue", 200f);
        Preferences.Instance.entrainementChoisi = 40; // the automatic training: no stages, the distance's target
        Preferences.Instance.levelDistance = "42195"; // as the menu sets it
        FootpodRace("Track42195", 3f);
        // For example, if powerToSpeed(0.81 × 200 = 162) gave 9.87, then 98.7 floors to 98, and
        // the text is "9.8".
        Assert.Equal((Mathf.Floor(10 * Preferences.powerToSpeed(0.81f * 200f)) / 10).ToString(), TextOf("consigneText"));
    }

    [Fact]
    public void OnAFirstStartTheTrainingIndicatorShows()
    {
        FootpodRace("Track100", 3f);
        Assert.True(Commands.Find("TrainingIndicator").activeSelf);
    }

    [Fact]
    public void PlayingWithoutTheSensorClosesIt()
    {
        // At speed 4 the footpod is moving and is heard by the simulated stick until playing
        // without the sensor releases it.
        FootpodRace("Track100", 4f);
        var footpod = AntSimulation.FindSensor(AntSimulation.FootpodType);
        Assert.True(AntSimulation.IsHeard(footpod));
        Do("call Interface MainMenuControl playWithoutSensorButtonClick", "wait 1");
        Assert.False(AntSimulation.IsHeard(footpod));
    }
}
