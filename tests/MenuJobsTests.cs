/*
 * Drives the menu scene through text commands given to Do (call, type, toggle, choose, slide, key,
 * wait, and simulated ant, ble and photon devices), then checks which panels are Shown, texts,
 * PlayerPrefs and the Preferences singleton. MenuWorld adds the shared steps: Start runs the
 * scene, Restart runs it again on the same stored prefs, Info reads the message panel and Stored
 * reads a record the back end wrote. A test that needs the back end calls StartBackend and seeds
 * it before Start. Prefs meant to be read at start are set before Start, while
 * Preferences.Instance fields are set after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using ANT_Managed_Library;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The menu scene as the host builds and runs it, driven by the host's commands; a back end on demand.</summary>
public abstract class MenuWorld : HostWorld
{
    protected static void Start() => Scenes.Start();

    /// <summary>A new start of the program on the same settings folder.</summary>
    protected static void Restart()
    {
        // The engine is reset, PlayerPrefs are reloaded and the static Preferences instance is
        // nulled by reflection, so the next run builds its state from what was saved, not from
        // what the last run held in memory.
        Engine.Reset();
        PlayerPrefs.Reload();
        typeof(Preferences).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Fresh();
        Scenes.Start();
    }

    /// <summary>
    /// Null when infoPanel is hidden, so a test that expects no message can compare Info with null,
    /// as ProfileNameMustBeNewAndShort does.
    /// </summary>
    protected static string Info => Shown("infoPanel") ? TextOf("infoText") : null;

    /// <summary>
    /// The file BackendDir/&lt;list&gt;.json must hold a JSON array; index picks one record, such
    /// as the first user in users.json.
    /// </summary>
    protected JsonObject Stored(string list, int index) => JsonNode.Parse(File.ReadAllText(Path.Combine(BackendDir, list + ".json")))[index].AsObject();

    /// <summary>
    /// The short wait lets the log-in reply arrive before the next assertion.
    /// </summary>
    protected void LogInClient(string mail, string pass) =>
        Do("type clientMail " + mail, "type clientPass " + pass, "call Interface ClientManager wantToLogIn", "wait 0.1");
}

public class MenuJobsTests : MenuWorld
{
    // ---- one test a job (JOBS.md 1 to 15) ---------------------------------------------------------------------

    [Fact]
    public void Job01_PolicyAcceptedOpensTheMenuAndIsRemembered()
    {
        // Declining keeps policyPanel up even when the play panel is asked for. Only after
        // AcceptPolicy does the solo panel open, and Restart shows the acceptance was stored.
        Start();
        Assert.True(Shown("policyPanel"));
        Do("call Interface MenuControl DeclinePolicy", "call Interface MenuControl TogglePlaySoloPanel");
        Assert.True(Shown("policyPanel"));
        Do("call Interface MenuControl AcceptPolicy", "call Interface MenuControl TogglePlaySoloPanel");
        Assert.False(Shown("policyPanel"));
        Assert.True(Shown("sensorTypeSelectScanPanel"));
        NoErrors();
        Restart();
        Assert.False(Shown("policyPanel"));
    }

    [Fact]
    public void Job02_SettingsSavedComeBackOnTheNextStart()
    {
        Start();
        // Each command sets one control as a user would: dropdown index 0, sensor ID, heart rate
        // bounds, sport and training mode toggles, then the level button AILevel4. Last comes the
        // hrFlic tab, which is expected to swap the hrflic panel in for the sensor panel.
        Do("call Interface MenuControl PROCheckPreSettings", "choose strideTypeDropDown 0", "type strideIDTxt 12345", "type minHRText 55",
           "type maxHRText 185", "toggle cycling on", "toggle running off", "toggle trainingModeOff on", "toggle trainingModeOn off",
           "call AILevel4 AILevelSelector choisirNiveau", "call hrFlicTab Button Select");
        Assert.True(Shown("hrflicPanel"));
        Assert.False(Shown("sensorPanel"));
        Do("call settingsPanel SettingsScript Sauvegarder");
        Assert.False(Shown("settingsPanel"));
        // The button named AILevel4 is expected to leave AILevel at 5.
        Assert.Equal(5, PlayerPrefs.GetInt("AILevel"));
        NoErrors();

        Restart();
        // The settings panel is reopened so its controls load the saved values; with training mode
        // off, the FTP label reads as power for one hour.
        Do("call Interface MenuControl PROCheckPreSettings");
        Assert.Equal("ANT+ Footpod", TextOf("caption"));
        Assert.Equal("12345", TextOf("strideIDTxt"));
        Assert.Equal("55", TextOf("minHRText"));
        Assert.Equal("185", TextOf("maxHRText"));
        Assert.True(Get<Toggle>("cycling").isOn);
        Assert.True(Get<Toggle>("trainingModeOff").isOn);
        Assert.Equal("FTP (power for 1h)", TextOf("labelFTP"));
    }

    [Fact]
    public void Job03_ProfilesAreCreatedAndOneIsSelected()
    {
        Start();
        // player0 is selected first, with no profile yet, to open the create panel. It is selected
        // again at the end to pick the first profile, which leaves the panel closed.
        Do("call Interface MenuControl PROCheckPreSettings", "call usersTab Button Select", "call player0 PlayerSelector selectionnePlayer");
        Assert.True(Shown("playerCreatePanel"));
        Do("type createPInputField Alice", "call settingsPanel SettingsScript createPlayer",
           "call player1 PlayerSelector selectionnePlayer", "type createPInputField Bob", "call settingsPanel SettingsScript createPlayer",
           "call player0 PlayerSelector selectionnePlayer");
        Assert.False(Shown("playerCreatePanel"));
        Assert.Equal("Bob", Get<PlayerSelector>("player1").nomJoueur.text);
        Assert.Equal("Alice", TextOf("selectedPlayerText"));
        // Slot 0 is stored as selectedPlayer 1, so the stored number counts from one.
        Assert.Equal(1, PlayerPrefs.GetInt("selectedPlayer"));
        NoErrors();
    }

    [Fact]
    public void Job04_CharacterEnvironmentAndDistanceAreChosenWithTheirLocks()
    {
        Start();
        Do("call Interface MenuControl AcceptPolicy", "call Interface MenuControl TogglePlaySoloPanel", "call Interface MenuControl continueWithoutSensor",
           "call Interface NavigationMenuPrincipal selectCow", "call Interface NavigationMenuPrincipal selectTrail", "call Interface NavigationMenuPrincipal select1000");
        Assert.True(Shown("selectionPanel"));
        Assert.Equal("Selected : Betty on Trail level for 1000 m", TextOf("TxtSelection"));
        var nav = Get<NavigationMenuPrincipal>("Interface");
        // With selectCow, Trail and 1000 chosen, the lock image at index 2 shows open and the one
        // at index 3 closed.
        Assert.Same(nav.spriteUnlocked, nav.imageCadenasNiveau[2].sprite);
        Assert.Same(nav.spriteLocked, nav.imageCadenasNiveau[3].sprite);
        NoErrors();
    }

    [Fact]
    public void Job05_PlaySoloWithoutSensorOpensTheRaceScene()
    {
        Start();
        // isTrainingModeOn is not set to 0 here, unlike
        // TrainingModeOffLaunchesAtOnceWithTheSavedSensor, so onPlayGame first asks for a
        // training. One second after training 3 is picked, the scene named from level and default
        // distance, Trail400, is active.
        Do("call Interface MenuControl AcceptPolicy", "call Interface MenuControl TogglePlaySoloPanel", "call Interface MenuControl continueWithoutSensor",
           "call Interface NavigationMenuPrincipal selectTrail", "call Interface NavigationMenuPrincipal onPlayGame");
        Assert.True(Shown("trainingSelectorPanel"));
        Do("call trainingSelectorPanel TrainingSelectorMenuControl selectTraining 3");
        Assert.True(Shown("loadingGamePanel"));
        NoErrors();
        Do("wait 1");
        Assert.Equal("Trail400", Engine.ActiveScene);
        Assert.Equal(3, Preferences.Instance.entrainementChoisi);
        // Continuing without a sensor is expected to leave strideType at 11.
        Assert.Equal(11, PlayerPrefs.GetInt("strideType"));
    }

    [Fact]
    public void Job06_ClientAccountIsCreatedLoggedInRememberedAndLoggedOut()
    {
        StartBackend();
        // The user account is put straight into the back end so the test only has to log in with
        // it.
        Post("api.example", "/api/users", "{\"pseudo\":\"runner\",\"pass\":\"runnerpass\",\"mail\":\"runner@example.org\"}");
        Start();
        Do("call Interface MenuControl showClientCreatePanel", "type newClientMail ann@example.org", "type newClientPass secret",
           "type newClientFirstName Ann", "type newClientName Smith", "call Interface ClientManager wantToCreateClients");
        Assert.Equal("ann@example.org account successfully created", Info);
        Do("toggle clientAutoLogin on", "call Interface ClientManager wantToLogIn", "wait 0.1");
        Assert.Equal("Connected with Ann Smith client account", TextOf("connectionText"));
        Assert.False(Commands.Find("PROIndicator").activeSelf);
        Do("type userPseudo runner", "type userPass runnerpass", "toggle userAutoLogin on", "call Interface PlayerManager wantToLogIn", "wait 0.1");
        Assert.Equal("User : runner", TextOf("playerText"));
        Assert.DoesNotContain("secret", PrefsFile); // the auto-login keeps the tokens, not the passwords
        Assert.DoesNotContain("runnerpass", PrefsFile);
        NoErrors();

        // After Restart, the saved tokens reconnect both accounts within 0.1 s without typing.
        // onPreSignOut, with no PRO lock set, logs out at once, clears WindowsAutoLogin and leaves
        // no Bearer token in the prefs file.
        Restart();
        Do("wait 0.1");
        Assert.True(Preferences.Instance.windowsClientLoggedIn);
        Assert.Equal("Connected with Ann Smith client account", TextOf("connectionText"));
        Assert.Equal("User : runner", TextOf("playerText"));
        Do("call Interface NavigationMenuPrincipal onPreSignOut");
        Assert.False(Preferences.Instance.windowsClientLoggedIn);
        Assert.Equal("Non connected", TextOf("connectionText"));
        Assert.Equal(0, PlayerPrefs.GetInt("WindowsAutoLogin"));
        Assert.DoesNotContain("Bearer", PrefsFile);
    }

    [Fact]
    public void Job07_UserAccountBringsItsSettingsAndSavesThem()
    {
        StartBackend();
        Post("api.example", "/api/users", "{\"pseudo\":\"runner\",\"pass\":\"pw\",\"mail\":\"runner@example.org\",\"ftp\":250,\"ai_speed\":9,\"strava_upload_active\":true}");
        Start();
        // A wrong password leaves userLoggedIn false. The right one copies account settings into
        // PlayerPrefs: ai_speed 9 becomes AILevel 9 and strava_upload_active true becomes
        // stravaAuto 1.
        Do("type userPseudo runner", "type userPass nope", "call Interface PlayerManager wantToLogIn", "wait 0.1");
        Assert.Equal("Wrong password", Info);
        Assert.False(Preferences.Instance.userLoggedIn);
        Do("type userPseudo runner", "type userPass pw", "call Interface PlayerManager wantToLogIn", "wait 0.1");
        Assert.Equal("User : runner", TextOf("playerText"));
        Assert.True(Shown("userInfoPanel"));
        Assert.Equal(9, PlayerPrefs.GetInt("AILevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("stravaAuto"));
        Assert.Equal("runner@example.org", PlayerPrefs.GetString("mailAdress"));

        // The save reaches the back end asynchronously, hence the 1.5 s wait before the log line
        // and the first user's stored ftp are checked.
        Do("call Interface MenuControl PROCheckPreSettings", "type ftpTxt 12", "call settingsPanel SettingsScript Sauvegarder", "wait 1.5");
        Assert.Contains("Player data saved", Log);
        Assert.Equal(219, (int)Stored("users", 0)["ftp"]);

        Do("call Interface NavigationMenuPrincipal onSignOut");
        Assert.False(Preferences.Instance.userLoggedIn);
        Assert.False(Shown("userInfoPanel"));
        NoErrors();
    }

    [Fact]
    public void Job08_PROLockPasswordIsAskedBeforeSettingsAndLogOut()
    {
        Start();
        // proVersion is set after Start, on the instance that run built; the lock password is
        // saved once both fields match.
        Preferences.Instance.proVersion = true;
        Do("call Interface MenuControl showPROConfigurationLockPanel", "type PROConfigurationPassInput abc", "type PROConfigurationPassRepeat abc",
           "call Interface MenuControl savePROConfigurationLockSettings");
        Assert.False(Shown("PROConfigurationLockPanel"));
        // With the lock set, settings wait behind PROSettingsPassPanel until the password is sent.
        Do("call Interface MenuControl PROCheckPreSettings");
        Assert.True(Shown("PROSettingsPassPanel"));
        Assert.False(Shown("settingsPanel"));
        Do("type PROSettingsPass abc", "call Interface MenuControl PROSettingsPassSend");
        Assert.True(Shown("settingsPanel"));

        // Logging out through the lock also ends PRO mode, so proVersion is false afterwards.
        Do("call Interface MenuControl backToMenu", "call Interface NavigationMenuPrincipal onPreSignOut");
        Assert.True(Shown("PROLogoutPassPanel"));
        Do("type PROLogoutPass abc", "call Interface MenuControl PROLogoutPassSend");
        Assert.Equal("You are logged out, your game and scores will not be saved...", Info);
        Assert.False(Preferences.Instance.proVersion);
        NoErrors();
    }

    [Fact]
    public void Job09_TrainerResistanceLevelsAreSaved()
    {
        Start();
        // The button raises the level and the slider sets the maximum to 45; after Restart both
        // come back as text, the level at 30 %.
        Do("call Interface MenuControl showTrainerLevelPanel", "call Interface MenuControl increaseTrainerResistance",
           "slide trainerMaxResistanceSlider 45", "call Interface MenuControl saveTrainerResistance");
        Assert.False(Shown("trainerLevelPanel"));
        NoErrors();
        Restart();
        Assert.Equal("30 % of trainer resistance", TextOf("trainerResistanceText"));
        Assert.Equal("45 % of trainer resistance", TextOf("trainerMaxResistanceText"));
    }

    /// <summary>
    /// Each row pairs a stride type with the device and reading that should satisfy it: type 0 with
    /// ANT stick and footpod, type 4 with BLE speed, type 1 with BLE heart rate. The BLE address is
    /// in mixed case.
    /// </summary>
    [Theory]
    [InlineData(0, "ant stick on", "ant footpod 3")]
    [InlineData(4, "ble dongle on", "ble speed 9")]
    [InlineData(1, "ble dongle on", "ble hr 140")]
    public void Job10_SensorCheckFindsTheSensorAndGoesOnline(int type, string device, string reading)
    {
        PlayerPrefs.SetInt("strideType", type);
        PlayerPrefs.SetString("btleFootpodAdress", "0A:1b:2C:3d:4E:5f");
        Start();
        // The two-second wait covers the search. Success marks the sensor checked, closes the
        // panel and connects Photon for online play.
        Do(device, "ble device on", reading, "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2");
        Assert.Equal(Preferences.SENSOR_CHECKED, Preferences.Instance.multiplayerSensorStatus);
        Assert.Equal("Connected", TextOf("sensorCheckStatus"));
        Assert.False(Shown("sensorCheckPanel"));
        Assert.True(PhotonNetwork.connected);
        NoErrors();
    }

    [Fact]
    public void Job11_BackgroundScanListsTheSensorsInRangeAndOneIsPicked()
    {
        Start();
        // A background scan starts for the type at index 0. The simulated footpod is listed as ID
        // 1124 in row 0, and picking it copies that ID into both the field and strideId.
        Do("call Interface MenuControl PROCheckPreSettings", "choose strideTypeDropDown 0", "call Interface ANT_Search setType",
           "ant stick on", "ant footpod 2.5", "call Interface ANT_Search searchClic", "wait 1");
        Assert.True(Shown("backGroundScanningPanel"));
        Assert.Equal("Footpod 1124", TextOf("sensorFound0/label"));
        Do("call Interface BackgroundScanning choisirCapteur 0");
        Assert.Equal("1124", TextOf("strideIDTxt"));
        Assert.Equal(1124, PlayerPrefs.GetInt("strideId"));
        Assert.False(Shown("backGroundScanningPanel"));
        NoErrors();
    }

    [Fact]
    public void Job12_NewerVersionOpensTheDownloadPanelAndTheNewsShow()
    {
        StartBackend();
        // A version of 7.0 on the back end is expected to be newer than the running program, so
        // the download panel opens with its comment in commentaire.
        File.WriteAllText(Path.Combine(BackendDir, "settings.json"), "{\"version\":\"7.0\",\"comment\":\"New levels this week\"}");
        Start();
        Do("wait 0.1");
        Assert.True(Shown("downloadPanel"));
        Assert.Equal("New levels this week", TextOf("commentaire"));
        Do("call Interface NavigationMenuPrincipal downloadNewVersion");
        Assert.Contains("https://fitness-game.example/download-arcade-fitness-windows", Application.OpenedUrls);
        Assert.False(Shown("downloadPanel"));
        NoErrors();
    }

    [Fact]
    public void Job13_ShopShowsTheCountsSellsBombsForCoinsAndSendsWebPurchasesToTheShop()
    {
        PlayerPrefs.SetInt("ArcadeRunningPolicy", 1);
        Start();
        // Worked numbers: 230 coins less a 200-coin pack leave 30, and 3 bombs plus the pack's 50
        // make 53. 5400 seconds show as 1:30, and 12345 m show as 12.3 km.
        Preferences.Instance.nbPieces = 230;
        Preferences.Instance.nbBombes = 3;
        Preferences.Instance.timePlayed = 5400;
        Preferences.Instance.dstParcourue = 12345;
        Do("call Interface MenuControl showShoppingsPanel", "call Interface NiveauGoogle buyBombesPackWithCoins");
        Assert.True(Shown("shoppingPanel"));
        Assert.Equal("Item successfully bought !", Info);
        Assert.Equal(new[] { "30", "53", "1:30", "12.3 km" }, new[] { TextOf("nbPieces"), TextOf("nbBombes"), TextOf("timePlayed"), TextOf("dstParcourue") });

        // Setting the back-end variable makes the purchase count as online, as in
        // WebPurchaseNeedsTheWebAndAClient. The token in the opened shop address drops the Bearer
        // prefix, and the client is logged out afterwards.
        Environment.SetEnvironmentVariable(UnityEngine.Networking.UnityWebRequest.BackendVariable, "http://127.0.0.1:9");
        Preferences.Instance.windowsClientLoggedIn = true;
        Preferences.Instance.tordalorClientToken = "Bearer t0k3n";
        Do("call Interface NiveauGoogle purchaseFullLicence");
        Assert.Contains("https://tordalor.fr/buy-arcade-fitness/full-version?token=t0k3n", Application.OpenedUrls);
        Assert.False(Preferences.Instance.windowsClientLoggedIn);
        NoErrors();
    }

    [Fact] // what `call` reaches is what a button reaches: no private method, nor what the store calls after a payment
    public void CallRefusesAPrivateMethodAndTheStoresPaymentCallbacks()
    {
        Start();
        Preferences.Instance.nbBombes = 3;
        // Start is refused as private and addBombPack by name; each leaves a line starting with !
        // in Log, and bombs stay at 3.
        Do("call Interface NiveauGoogle Start", "call Interface NiveauGoogle addBombPack");
        Assert.Equal(new[] { "! no public method NiveauGoogle.Start with 0 arguments",
            "! NiveauGoogle.addBombPack is called by the store after a payment, not by a button" }, Log.TakeLast(2));
        Assert.Equal(3, Preferences.Instance.nbBombes);
    }

    [Fact]
    public void Job14_KeysMoveFocusSubmitAndCloseOrAskToQuit()
    {
        Start();
        // Before the policy is accepted, a direction key selects nothing.
        Do("key down");
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        // With the mail typed and the password field selected, Cancel is expected to move focus to
        // the log-in button. Return then submits it, and without a back end the reply is No web
        // connexion!.
        Do("call Interface MenuControl AcceptPolicy", "wait 1", "type clientMail ann@example.org", "call clientPass InputField Select", "key Cancel", "wait 1");
        Assert.Same(Commands.Find("clientLogInButton"), EventSystem.current.currentSelectedGameObject);
        Do("key return");
        Assert.Equal("No web connexion!", Info);
        // Two more Cancel keys hide the log-in panel and open quitterPanel, where return requests
        // quitting.
        Do("key Cancel", "key Cancel", "wait 1");
        Assert.False(Shown("clientLogInPanel"));
        Assert.True(Shown("quitterPanel"));
        Do("key return");
        Assert.True(Application.QuitRequested);
        NoErrors();
    }

    [Fact]
    public void Job15_OnlineLobbyListsJoinsCreatesAndStartsTheRace()
    {
        OnlineReady();
        // A room name holds level, distance and creator separated by semicolons, and 6 is its
        // size. The list shows creator, then level and distance, with players over size: 1/6.
        Do("photon room \"Track;100;Zoe;\" 6 Zoe", "call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5");
        Assert.True(Shown("multiplayerRoomsPanel"));
        Assert.Equal("Zoe\nTrack 100 (1/6)", Get<RoomJoiner>("roomButton0").texte.text);

        // Creating a room makes this program master client. A joining player and the 1-minute
        // start then fill the lobby: local profile first, the joiner next, an AI entry last.
        Do("call Interface MenuControl createNewMultiplayerRoom", "call Interface NavigationMenuPrincipal onPlayGame", "wait 0.5");
        Assert.True(Shown("multiplayerLobbyRoomPanel"));
        Assert.True(PhotonNetwork.isMasterClient);
        Do("photon player \"Track;100;Alice;\" Tom", "wait 0.1", "call StartIn1MinButton(Clone) InfoStartButton onSetInfo1Min", "wait 1");
        Assert.Equal(new[] { "Alice", "Tom", "AI" }, new[] { TextOf("playerMenu0/name"), TextOf("playerMenu1/name"), TextOf("playerMenu2/name") });
        // One second into a 60-second countdown the text may read 58 or 59, so the pattern accepts
        // both; 60 seconds later Track100 is loaded.
        Assert.Matches("Start in 5[89]s", TextOf("textStartTime"));
        NoErrors();
        Do("wait 60");
        Assert.Equal("Track100", Engine.ActiveScene);
    }

    /// <summary>Client and user logged in, a level finished, manual mode: what online play asks for.</summary>
    void OnlineReady(bool levelFinished = true, bool client = true)
    {
        // Prefs are written before Start so the menu reads them: policy and settings accepted,
        // stride type 11, training mode off, and slot 2 named Alice. That slot is why Alice is the
        // local player in the lobby tests.
        foreach (var key in new[] { "ArcadeRunningPolicy", "ArcadeRunningSettings" }) PlayerPrefs.SetInt(key, 1);
        PlayerPrefs.SetInt("oneLevelFinished", levelFinished ? 1 : 0);
        PlayerPrefs.SetInt("strideType", 11);
        PlayerPrefs.SetInt("isTrainingModeOn", 0);
        PlayerPrefs.SetInt("selectedPlayer", 2);
        PlayerPrefs.SetString("Player2Name", "Alice");
        Start();
        // Account flags are set after Start, on the Preferences instance that run created.
        Preferences.Instance.windowsClientLoggedIn = client;
        Preferences.Instance.userLoggedIn = true;
    }

    // ---- the rules, branches and error paths the jobs rest on -------------------------------------------------

    [Theory]
    [InlineData(4, "zz:12", false)]
    [InlineData(6, "12:34:56", false)]
    [InlineData(7, "not an address", false)]
    [InlineData(10, "", false)]
    [InlineData(4, "0A:1b:2C:3d:4E:5f", true)]
    [InlineData(7, "Select later while playing", true)]
    public void BluetoothAddressIsCheckedBeforeSaving(int type, string address, bool saved)
    {
        // Types 4, 6, 7 and 10 take an address. Malformed ones open invalidMACPanel and save
        // nothing, so strideType stays absent. A colon-separated hex address, or for type 7 the
        // text Select later while playing, is saved.
        Start();
        Do("call Interface MenuControl PROCheckPreSettings", "choose strideTypeDropDown " + type, "type strideIDTxt " + address,
           "call settingsPanel SettingsScript Sauvegarder");
        Assert.Equal(!saved, Shown("invalidMACPanel"));
        Assert.Equal(saved, PlayerPrefs.HasKey("strideType"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(5)]
    [InlineData(8)]
    public void AntSensorIdMustBeANumber(int type)
    {
        Start();
        // For types 0, 5 and 8 the ID must be a number; abc is refused with the warning and
        // nothing is saved.
        Do("call Interface MenuControl PROCheckPreSettings", "choose strideTypeDropDown " + type, "type strideIDTxt abc", "call settingsPanel SettingsScript Sauvegarder");
        Assert.Equal("WARNING : Invalid sensor ID. ANT+ sensor ID must be a number. 0 if unknown...", Info);
        Assert.False(PlayerPrefs.HasKey("strideType"));
    }

    [Theory]
    [InlineData("Alice", "Player already exists.")]
    [InlineData("A name of twenty-one!", "Your name needs to be less than 20 characters.")]
    [InlineData("A name of twenty-one", null)]
    public void ProfileNameMustBeNewAndShort(string name, string refusal)
    {
        Start();
        // The second name is quoted so its spaces reach the field. A name of twenty-one has 20
        // characters and is accepted; with ! it has 21 and is refused. A repeated name is refused
        // too.
        Do("type createPInputField Alice", "call settingsPanel SettingsScript createPlayer",
           "type createPInputField \"" + name + "\"", "call settingsPanel SettingsScript createPlayer");
        Assert.Equal(refusal, Info);
        Assert.Equal(refusal == null ? 2 : 1, PlayerPrefs.GetInt("numberOfPlayers"));
    }

    [Fact]
    public void NoFifthProfile()
    {
        Start();
        // Five creations leave four profiles, and slot 5 maps to the Create Player label.
        foreach (var name in new[] { "A", "B", "C", "D", "E" }) Do("type createPInputField " + name, "call settingsPanel SettingsScript createPlayer");
        Assert.Equal(4, PlayerPrefs.GetInt("numberOfPlayers"));
        Assert.Equal("Create Player", Preferences.selectedPlayerToNom(5));
    }

    [Theory]
    [InlineData("selectHorse", "Run a marathon in total distance to unlock Efia")]
    [InlineData("selectPig", "Complete 1k track in less than 4m30 to unlock Assane")]
    [InlineData("selectFrog", "Complete 1k trail level to unlock Anna")]
    [InlineData("select5000", "Item is locked, if you want to unlock it, you need to purchase full licence on the Google Play Store...")]
    public void LockedCharacterOrDistanceIsRefused(string choice, string message)
    {
        Start();
        // selectTrack comes first; each refused choice leaves the default Bob and 400 m in the
        // summary.
        Do("call Interface NavigationMenuPrincipal selectTrack", "call Interface NavigationMenuPrincipal " + choice);
        Assert.Equal(message, Info);
        Assert.Equal("Selected : Bob on Track level for 400 m", TextOf("TxtSelection"));
    }

    [Fact]
    public void LockedBullOpensItsShopPanelAndLicenceOpensLongerLevels()
    {
        Start();
        // The locked bull opens its own shop panel. Once licencePurchased is set, 5000 m can be
        // chosen and its lock image at index 7 shows open.
        Do("call Interface NavigationMenuPrincipal selectBull");
        Assert.True(Shown("buyJasonPanel"));
        Preferences.Instance.licencePurchased = true;
        Do("call Interface NavigationMenuPrincipal selectTrack", "call Interface NavigationMenuPrincipal select5000");
        Assert.Equal("5000", Preferences.Instance.levelDistance);
        Assert.Same(Get<NavigationMenuPrincipal>("Interface").spriteUnlocked, Get<NavigationMenuPrincipal>("Interface").imageCadenasNiveau[7].sprite);
    }

    [Fact]
    public void TrainingModeOffLaunchesAtOnceWithTheSavedSensor()
    {
        // With training mode off, onPlayGame goes straight to Track400 with no training panel,
        // keeping stride type 0.
        PlayerPrefs.SetInt("isTrainingModeOn", 0);
        PlayerPrefs.SetInt("strideType", 0);
        Start();
        Do("call Interface NavigationMenuPrincipal selectTrack", "call Interface NavigationMenuPrincipal onPlayGame", "wait 1");
        Assert.Equal("Track400", Engine.ActiveScene);
        Assert.Equal(0, PlayerPrefs.GetInt("strideType"));
    }

    [Fact]
    public void PROClientShowsItsIndicatorAndGetsItsImages()
    {
        StartBackend();
        // The back end holds a PRO client and an image under clientsimages/1. Since PROLockAsked
        // is already 1, no lock password is asked; after log-in the indicator shows and the bytes
        // arrive in image1.
        Client("pro@example.org", "pw");
        Backend.Store.GrantPro(BackendDir, "pro@example.org");
        Directory.CreateDirectory(Path.Combine(BackendDir, "clientsimages", "1"));
        File.WriteAllBytes(Path.Combine(BackendDir, "clientsimages", "1", "1.png"), new byte[] { 1, 2, 3 });
        PlayerPrefs.SetInt("PROLockAsked", 1);
        Start();
        LogInClient("pro@example.org", "pw");
        Assert.True(Commands.Find("PROIndicator").activeSelf);
        Assert.Equal(new byte[] { 1, 2, 3 }, Preferences.Instance.image1);
    }

    [Fact]
    public void NewPROClientIsAskedForTheLockPassword()
    {
        StartBackend();
        // Without PROLockAsked, logging in a PRO client opens the lock password panel.
        Client("pro@example.org", "pw");
        Backend.Store.GrantPro(BackendDir, "pro@example.org");
        Start();
        LogInClient("pro@example.org", "pw");
        Assert.True(Shown("PROConfigurationLockPanel"));
    }

    [Theory]
    [InlineData("ann@example.org", "wrong", "Wrong password")]
    public void ClientLogInIsRefused(string mail, string pass, string message)
    {
        // The account exists with another password, so the refusal keeps the log-in panel open and
        // the client logged out.
        StartBackend();
        Client("ann@example.org", "secret");
        Start();
        LogInClient(mail, pass);
        Assert.Equal(message, Info);
        Assert.False(Preferences.Instance.windowsClientLoggedIn);
        Assert.True(Shown("clientLogInPanel"));
    }

    [Theory]
    [InlineData(false, "An", "Smith", "No web connexion!")]
    [InlineData(true, "An", "Smith", "You need to specify firstname!")]
    [InlineData(true, "Ann", "Sm", "You need to specify name!")]
    public void ClientCreationNeedsTheWebAndBothNames(bool online, string firstName, string name, string message)
    {
        // Offline, the web check comes first whatever the names. Online, a two-letter first name
        // or name is refused, while Ann passes.
        if (online) StartBackend();
        Start();
        Do("type newClientMail x@example.org", "type newClientPass pw", "type newClientFirstName " + firstName, "type newClientName " + name,
           "call Interface ClientManager wantToCreateClients");
        Assert.Equal(message, Info);
    }

    [Theory]
    [InlineData("abc", "abd")]
    [InlineData("", "")]
    public void PROLockPasswordsMustMatchAndNotBeEmpty(string first, string repeat)
    {
        Start();
        // An empty pair counts as not matching, with the same message as a mismatch.
        Do("call Interface MenuControl showPROConfigurationLockPanel", "type PROConfigurationPassInput " + first,
           "type PROConfigurationPassRepeat " + repeat, "call Interface MenuControl savePROConfigurationLockSettings");
        Assert.Equal("Both Passwords needs to be the same.", Info);
        Assert.True(Shown("PROConfigurationLockPanel"));
        Assert.Equal(0, PlayerPrefs.GetInt("PROLockAsked"));
    }

    [Theory]
    [InlineData("call Interface MenuControl PROCheckPreSettings", "PROSettingsPass", "PROSettingsPassSend", "PROSettingsPassPanel")]
    [InlineData("call Interface NavigationMenuPrincipal onPreSignOut", "PROLogoutPass", "PROLogoutPassSend", "PROLogoutPassPanel")]
    public void WrongPROPasswordKeepsTheLock(string open, string field, string send, string panel)
    {
        // The lock and its password abc are stored before Start. Sending abd in either lock panel
        // keeps that panel open, settings hidden and the client logged in.
        PlayerPrefs.SetInt("PROConfigurationLock", 1);
        PlayerPrefs.SetString("PROLockPassword", "abc");
        Start();
        Preferences.Instance.proVersion = true;
        Preferences.Instance.windowsClientLoggedIn = true;
        Do(open, "type " + field + " abd", "call Interface MenuControl " + send);
        Assert.Equal("Wrong password", Info);
        Assert.True(Shown(panel));
        Assert.False(Shown("settingsPanel"));
        Assert.True(Preferences.Instance.windowsClientLoggedIn);
    }

    [Fact]
    public void LockAppliesOnlyToPRO()
    {
        // The lock pref alone does nothing while proVersion keeps its default false.
        PlayerPrefs.SetInt("PROConfigurationLock", 1);
        Start();
        Do("call Interface MenuControl PROCheckPreSettings");
        Assert.True(Shown("settingsPanel"));
        Assert.False(Shown("PROSettingsPassPanel"));
    }

    [Theory]
    [InlineData(20, 1)]
    [InlineData(21, 0)]
    public void HiddenResetNeedsTwentyOneClicks(int clicks, int lockLeft)
    {
        PlayerPrefs.SetInt("PROConfigurationLock", 1);
        Start();
        Preferences.Instance.proVersion = true;
        // Calls are counted: 20 leave PROConfigurationLock at 1, and the 21st clears it.
        for (int i = 0; i < clicks; i++) Do("call Interface MenuControl resetPROConfigurationSettings");
        Assert.Equal(lockLeft, PlayerPrefs.GetInt("PROConfigurationLock"));
    }

    [Theory]
    [InlineData(40, 45, "decreaseMaxTrainerResistance", 40f)]
    [InlineData(95, 100, "increaseTrainerResistance", 100f)]
    [InlineData(5, 100, "decreaseTrainerResistance", 0f)]
    public void TrainerResistanceStaysInItsRange(float level, float max, string button, float expected)
    {
        Start();
        // Lowering the maximum from 45 gives 40. Raising the level from 95 stops at 100, and
        // lowering it from 5 stops at 0.
        Do("slide trainerResistanceSlider " + level, "slide trainerMaxResistanceSlider " + max, "call Interface MenuControl " + button);
        var mc = Get<MenuControl>("Interface");
        Assert.Equal(expected, button.Contains("Max") ? mc.trainerMaxResistanceLevel : mc.trainerResistanceLevel);
    }

    [Theory]
    [InlineData(0, "ant stick on", 33, "Sensor not found, please try again")]
    [InlineData(4, "ble dongle off", 7, "Bluegiga BLED 112 USB key not found, please plugin BLED112 USB key and install driver...")]
    public void SensorCheckWithoutTheSensorSaysSo(int type, string device, int seconds, string message)
    {
        PlayerPrefs.SetInt("strideType", type);
        Start();
        // The waits, 33 s for the ANT search and 7 s with the BLE dongle off, let each failure
        // message appear; Photon stays disconnected.
        Do(device, "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait " + seconds);
        Assert.Equal(message, Info);
        Assert.Equal("Not Found", TextOf("sensorCheckStatus"));
        Assert.False(PhotonNetwork.connected);
    }

    [Fact]
    public void BackgroundScanWithoutStickSaysSo()
    {
        Start();
        // No ant stick command is given, so the scan refuses to start.
        Do("call Interface ANT_Search setType", "call Interface ANT_Search searchClic");
        Assert.Equal("No ANT USB key detected, please insert ANT USB key and try again.", Info);
        Assert.False(Shown("backGroundScanningPanel"));
    }

    [Fact]
    public void ASensorCheckAgainOrStoppedLeavesNoAntDeviceOfTheStrapOpen()
    {
        Start();
        // Type 4 with HROn makes the check use BLE plus an ANT heart rate strap. After a second
        // search and a stop, no open ANT device may still hear the simulated strap.
        Do("call Interface MenuControl PROCheckPreSettings", "choose strideTypeDropDown 4", "type strideIDTxt 0A:1B:2C:3D:4E:5F", "toggle HROn on",
           "call settingsPanel SettingsScript SauvegarderSansPanel");
        Do("ant stick on", "ant hr 140", "ble dongle on", "call Interface MenuControl showSensorCheckPanel", "call SensorManager SensorManager searchSensor", "wait 2",
           "call SensorManager SensorManager searchSensor", "wait 2", "call SensorManager SensorManager stopSearchSensor");
        Assert.False(AntSimulation.IsHeard(AntSimulation.FindSensor(AntSimulation.HeartRateType)));
        NoErrors();
    }

    [Theory]
    [InlineData(true, "6.1")]
    [InlineData(false, null)]
    public void SameVersionOrNoNetworkOpensNoDownloadPanel(bool online, string version)
    {
        if (online)
        {
            StartBackend();
            // 6.1 is expected to match the running version. Offline, no comment arrives and
            // commentaire stays empty.
            File.WriteAllText(Path.Combine(BackendDir, "settings.json"), "{\"version\":\"" + version + "\",\"comment\":\"Hi\"}");
        }
        Start();
        Do("wait 0.1");
        Assert.False(Shown("downloadPanel"));
        Assert.Equal(online ? "Hi" : "", TextOf("commentaire"));
    }

    [Theory]
    [InlineData("buyBombesPackWithCoins", 200)]
    [InlineData("buyOneBombeWithCoins", 20)]
    public void NotEnoughCoinsBuysNothing(string purchase, int coins)
    {
        Start();
        // Exactly 200 coins do not buy a pack, though 230 bought one for 200 in Job13, and 20
        // coins do not buy one bomb.
        Preferences.Instance.nbPieces = coins;
        Do("call Interface NiveauGoogle " + purchase);
        Assert.Equal("Not enough coins to buy this pack !", Info);
        Assert.Equal(0, Preferences.Instance.nbBombes);
    }

    [Theory]
    [InlineData(true, false, "Please Log In with your client account before purchasing the app.")]
    [InlineData(false, true, "No internet access. Please check connection.")]
    public void WebPurchaseNeedsTheWebAndAClient(bool online, bool client, string message)
    {
        // Setting the back-end variable counts as online. Without a client the purchase is
        // refused, without the variable the web check refuses first, and no address opens either
        // way.
        if (online) Environment.SetEnvironmentVariable(UnityEngine.Networking.UnityWebRequest.BackendVariable, "http://127.0.0.1:9");
        Start();
        Preferences.Instance.windowsClientLoggedIn = client;
        Do("call Interface NiveauGoogle purchase6MMulti");
        Assert.Equal(message, Info);
        Assert.Empty(Application.OpenedUrls);
    }

    [Fact]
    public void ReturnInTheLogInFieldSubmitsIt()
    {
        Start();
        // Return in the selected password field submits the log-in, which fails without a back
        // end.
        Do("call clientPass InputField Select", "key return");
        Assert.Equal("No web connexion!", Info);
    }

    [Theory]
    [InlineData(false, true, "You need to complete a level in Training Mode before being able to play Online.")]
    [InlineData(true, false, "You need to be logged in with your client account in order to access Online Mode.")]
    public void OnlinePlayNeedsAFinishedLevelAndAClient(bool levelFinished, bool client, string message)
    {
        // Each row drops one condition of OnlineReady; the refusal shows and Photon never
        // connects.
        OnlineReady(levelFinished, client);
        Do("call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5");
        Assert.Equal(message, Info);
        Assert.False(PhotonNetwork.connected);
    }

    [Theory]
    [InlineData("Trail;1000;Max;", false)]
    [InlineData("Track;100;Zoe;", true)]
    public void JoiningARoomNeedsAPassExceptTrack100(string room, bool joined)
    {
        OnlineReady();
        // Button 0 holds the only room. The Trail 1000 room opens the invite panel, while the
        // Track 100 room joins and lists distance 100, the creator, then the local profile.
        Do("photon room \"" + room + "\" 6 Zoe", "call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5",
           "call roomButton0 RoomJoiner Join", "wait 0.5");
        Assert.Equal(!joined, Shown("multiBuyInvitePanel"));
        Assert.Equal(joined, Shown("multiplayerLobbyRoomPanel"));
        if (joined) Assert.Equal(new[] { "100", "Zoe", "Alice" }, new[] { TextOf("RoomDstInfo(Clone)/label"), TextOf("playerMenu0/name"), TextOf("playerMenu1/name") });
    }

    [Fact]
    public void AFreeTrack100RoomCanBeJoinedAfterASteepleRoomWasTried()
    {
        OnlineReady();
        // A non-empty fourth field, obs, makes the first room need a pass even on Track 100. After
        // closing the invite panel, the plain room in button 1 joins with isSteeple false.
        Do("photon room \"Track;100;Zoe;obs\" 6 Zoe", "photon room \"Track;100;Max;\" 6 Max", "call Interface NavigationMenuPrincipal onPlayMultiplayerGame",
           "wait 0.5", "call roomButton0 RoomJoiner Join", "wait 0.5");
        Assert.True(Shown("multiBuyInvitePanel"));
        Do("call Interface MenuControl hideMultiplayerBuyInvitePanel", "call roomButton1 RoomJoiner Join", "wait 0.5");
        Assert.True(Shown("multiplayerLobbyRoomPanel"));
        Assert.False(Preferences.Instance.isSteeple);
    }

    [Fact]
    public void RoomsAreListedFifteenAPage()
    {
        OnlineReady();
        // Sixteen rooms fill fifteen buttons, button 14 the last joinable. The next page shows P15
        // in button 0 and leaves button 1 not joinable.
        for (int i = 0; i < 16; i++) Do("photon room \"Track;100;P" + i + ";\" 6 P" + i);
        Do("call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5");
        Assert.True(Get<RoomJoiner>("roomButton14").is_joinable);
        Do("call Interface PUNMenu afficheNextRooms");
        Assert.Equal("P15\nTrack 100 (1/6)", Get<RoomJoiner>("roomButton0").texte.text);
        Assert.False(Get<RoomJoiner>("roomButton1").is_joinable);
    }

    [Fact]
    public void OnlyTheRoomCreatorStartsTheRace()
    {
        OnlineReady();
        // Having joined rather than created the room, this program's onSet1MinStart and
        // CallLoadRace are refused. No start time shows and the menu scene stays.
        Do("photon room \"Track;100;Zoe;\" 6 Zoe", "call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5",
           "call roomButton0 RoomJoiner Join", "wait 0.5", "call Interface PUNMenu onSet1MinStart", "call Interface PUNMenu CallLoadRace", "wait 1");
        Assert.Equal("Only room creator can start the race", Info);
        Assert.Equal("", TextOf("textStartTime"));
        Assert.Equal("MenuPrincipal", Engine.ActiveScene);
    }
}
