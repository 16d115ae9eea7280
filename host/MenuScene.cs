// The scene MenuPrincipal, as its objects stand in the game's assets: built by the host. Only what the menu's
// scripts need in particular is made here: the objects they find by name and tag, the components they fetch
// from other objects, the arrays at the lengths they index, the panels whose content a job reaches, and the
// prefabs PUNMenu loads. Every other inspector reference is filled by Fill.All (a blank object per field).
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The objects created here are assigned straight into the scripts' fields. Names and tags matter
/// wherever a script looks an object up, and wherever commands find it with Find.
/// </summary>
public static class MenuScene
{
    public static void Build()
    {
        // The scene's object for UI selection and input handling.
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

        // Tagged "Sensor", the tag the scripts find it by.
        var sensor = new GameObject("SensorManager") { tag = "Sensor" };
        sensor.AddComponent<SensorManager>();

        // "Interface": the menu's canvas and its scripts. PUNMenu's PhotonView is a scene view.
        var ui = new GameObject("Interface", typeof(RectTransform), typeof(Canvas));
        // All of these scripts share the Interface object, so a GetComponent call from any one of
        // them finds the others.
        var mc = ui.AddComponent<MenuControl>();
        var nav = ui.AddComponent<NavigationMenuPrincipal>();
        var shop = ui.AddComponent<NiveauGoogle>();
        var pm = ui.AddComponent<PlayerManager>();
        var cm = ui.AddComponent<ClientManager>();
        // A fixed view ID of 1 lets a photon rpc command address PUNMenu either as 1 or as
        // Interface.
        ui.AddComponent<PhotonView>().viewID = 1;
        var pun = ui.AddComponent<PUNMenu>();
        var search = ui.AddComponent<ANT_Search>();
        var scan = ui.AddComponent<BackgroundScanning>();
        ui.AddComponent<MainMenuInput>();
        ui.AddComponent<CursorControl>();
        Transform t = ui.transform;

        // The news text under the main menu (fetched from the back end at start).
        Obj("commentaire", t, typeof(Text), typeof(commentaireTordalor));

        // Information messages: the panel shows its first Text for a while (AfficheurPanel).
        mc.infoPanel = Panel("infoPanel", t, typeof(AfficheurPanel)).gameObject;
        // The info panel's first Text child, which AfficheurPanel shows.
        Obj("infoText", mc.infoPanel.transform, typeof(Text));
        mc.googleButton = Obj("googleButton", t, typeof(Button)).gameObject;
        Obj("googleButtonText", mc.googleButton.transform, typeof(Text));
        mc.userLed = Obj("userLed", t, typeof(Image)).gameObject;
        mc.clientLed = Obj("clientLed", t, typeof(Image)).gameObject;
        mc.PROIndicator = Obj("PROIndicator", t, typeof(Text)).gameObject;
        mc.PROIndicator.GetComponent<Text>().text = "PRO";
        var next = Obj("sensorCheckNextButton", t, typeof(Image), typeof(Button));
        // The button's own Image is its target graphic, so its color transitions tint that image.
        next.GetComponent<Button>().targetGraphic = next.GetComponent<Image>();
        mc.sensorCheckNextButton = next.gameObject;
        mc.trainerResistanceSlider = Percent("trainerResistanceSlider", t);
        mc.trainerMaxResistanceSlider = Percent("trainerMaxResistanceSlider", t);
        // The slider's value is discarded by the listener; the handlers are called without it.
        mc.trainerResistanceSlider.onValueChanged.AddListener(v => mc.sliderTrainerResistanceOnValueChanged());
        mc.trainerMaxResistanceSlider.onValueChanged.AddListener(v => mc.sliderMaxTrainerResistanceOnValueChanged());
        // This overload stores the panel object in MenuControl's field and returns its transform,
        // so children can be made under it.
        var check = Panel("sensorCheckPanel", t, out mc.sensorCheckPanel);
        mc.sensorCheckType = Obj("sensorCheckType", check, typeof(Text)).GetComponent<Text>();
        mc.sensorCheckId = Obj("sensorCheckId", check, typeof(Text)).GetComponent<Text>();
        mc.sensorCheckStatus = Obj("sensorCheckStatus", check, typeof(Text)).GetComponent<Text>();
        // The speed indicator is found by its SpeedIndicator tag, while its panel goes into
        // MenuControl.
        Obj("speedIndicator", Panel("sensorIndicatorPanel", t, out mc.sensorIndicatorPanel), typeof(Text)).gameObject.tag = "SpeedIndicator";

        // Client account: log-in and creation panels; the fields name their account so they stay apart from the user's.
        var clientLogIn = Panel("clientLogInPanel", t, out mc.clientLogInPanel);
        // Each log-in or creation button is also its panel's default button, and Field points
        // every input of the panel at that button for Cancel.
        var clientLogInButton = Click("clientLogInButton", clientLogIn, cm.wantToLogIn);
        mc.clientLoginDefaultButton = clientLogInButton;
        cm.mailLogInIF = Field("clientMail", clientLogIn, clientLogInButton);
        cm.passLogInIF = Field("clientPass", clientLogIn, clientLogInButton);
        cm.autoLoginT = Obj("clientAutoLogin", clientLogIn, typeof(Toggle)).GetComponent<Toggle>();
        var clientCreate = Panel("clientCreatePanel", t, out mc.clientCreatePanel);
        var clientCreateButton = Click("clientCreateButton", clientCreate, cm.wantToCreateClients);
        mc.clientCreateDefaultButton = clientCreateButton;
        cm.mailCreationIF = Field("newClientMail", clientCreate, clientCreateButton);
        cm.passCreationIF = Field("newClientPass", clientCreate, clientCreateButton);
        cm.firstNameCreationIF = Field("newClientFirstName", clientCreate, clientCreateButton);
        cm.nameCreationIF = Field("newClientName", clientCreate, clientCreateButton);
        // The connection text sits directly under Interface, outside both client panels.
        cm.connectionText = Obj("connectionText", t, typeof(Text)).GetComponent<Text>();

        // User account: the log-in panel and the user information ("User : name").
        var userLogIn = Panel("proLogInPanel", t, out mc.proLogInPanel);
        var userLogInButton = Click("userLogInButton", userLogIn, pm.wantToLogIn);
        mc.playerLoginDefaultButton = userLogInButton;
        pm.pseudoLogInIF = Field("userPseudo", userLogIn, userLogInButton);
        pm.passLogInIF = Field("userPass", userLogIn, userLogInButton);
        pm.autoLoginT = Obj("userAutoLogin", userLogIn, typeof(Toggle)).GetComponent<Toggle>();
        // The player text sits inside userInfoPanel, which is stored in MenuControl.
        pm.playerText = Obj("playerText", Panel("userInfoPanel", t, out mc.userInfoPanel), typeof(Text)).GetComponent<Text>();

        // PRO configuration lock: the password fields answer Cancel with their panel's button.
        var lockPanel = Panel("PROConfigurationLockPanel", t, out mc.PROConfigurationLockPanel);
        var lockSave = Click("PROConfigurationSaveButton", lockPanel, mc.savePROConfigurationLockSettings);
        mc.PROConfigurationLockDefaultButton = lockSave;
        mc.PROConfigurationPassInput = Field("PROConfigurationPassInput", lockPanel, lockSave);
        mc.PROConfigurationPassRepeat = Field("PROConfigurationPassRepeat", lockPanel, lockSave);
        var settingsPass = Panel("PROSettingsPassPanel", t, out mc.PROSettingsPassPanel);
        mc.PROSettingsPassDefaultButton = Click("PROSettingsPassButton", settingsPass, mc.PROSettingsPassSend);
        mc.PROSettingsPass = Field("PROSettingsPass", settingsPass, mc.PROSettingsPassDefaultButton);
        var logoutPass = Panel("PROLogoutPassPanel", t, out mc.PROLogoutPassPanel);
        mc.PROLogoutPassDefaultButton = Click("PROLogoutPassButton", logoutPass, mc.PROLogoutPassSend);
        mc.PROLogoutPass = Field("PROLogoutPass", logoutPass, mc.PROLogoutPassDefaultButton);

        // The policy panel, the quit question and the shop.
        mc.privacyPolicyDefaultButton = Click("acceptPolicyButton", Panel("policyPanel", t, out mc.policyPanel), mc.AcceptPolicy);
        // The quit panel's button runs NavigationMenuPrincipal's quit handler.
        mc.quitterDefaultButton = Click("quitButton", Panel("quitterPanel", t, out mc.quitterPanel), nav.onQuitApp);
        var shopping = Panel("shoppingPanel", t, out mc.shoppingPanel);
        shop.nbPieces = Obj("nbPieces", shopping, typeof(Text)).GetComponent<Text>();
        shop.nbBombes = Obj("nbBombes", shopping, typeof(Text)).GetComponent<Text>();
        Obj("timePlayed", shopping, typeof(Text));
        Obj("dstParcourue", shopping, typeof(Text));
        // This child carries only its RectTransform.
        Obj("connectingToGoogle", Panel("googleLoadingPanel", t, out mc.googleLoadingPanel));
        // TrainingSelectorMenuControl sits on the panel object itself.
        Panel("trainingSelectorPanel", t, out mc.trainingSelectorPanel).gameObject.AddComponent<TrainingSelectorMenuControl>();

        // Selection of the character, environment and distance.
        var sel = Panel("selectionPanel", t, out mc.selectionPanel);
        nav.txtSelection = Obj("TxtSelection", sel, typeof(Text)).gameObject;
        // One button per environment, each with an Image and a Button.
        foreach (string level in new[] { "Track", "Steeple", "Trail", "Castle", "Space" }) Obj(level, sel, typeof(Image), typeof(Button));
        // Eight distance markers named d0 to d7, assigned in order to the fields for 100 m up to
        // 42195 m.
        var d = Many<Image>("d", 8, sel);
        nav.d100 = d[0].gameObject; nav.d400 = d[1].gameObject; nav.d1000 = d[2].gameObject; nav.d2000 = d[3].gameObject;
        nav.d5000 = d[4].gameObject; nav.d10000 = d[5].gameObject; nav.d21097 = d[6].gameObject; nav.d42195 = d[7].gameObject;
        // The array lengths are those the menu indexes: eight per distance set, fourteen player
        // buttons and images, seven character names.
        nav.texteNiveau = Many<Text>("texteNiveau", 8, sel);
        nav.imageCadenasNiveau = Many<Image>("imageCadenasNiveau", 8, sel);
        nav.masquesGrisDistances = Many<Image>("masquesGrisDistances", 8, sel);
        nav.masquesGrisPlayer = Many<Image>("masquesGrisPlayer", 14, sel);
        nav.playerButtons = Array.ConvertAll(Many<Image>("playerButton", 14, sel), i => i.gameObject);
        nav.charactersImages = Many<Image>("charactersImage", 14, sel);
        nav.charactersNames = Many<Text>("charactersName", 7, sel);
        // These arrays hold only null entries. Fill.Inspector replaces each null entry with
        // whatever Make gives for Sprite.
        nav.oldCharacters = new Sprite[7]; nav.newCharacters = new Sprite[7]; nav.newCharactersCycling = new Sprite[7];

        // Online lobby: fifteen room buttons a page, six places in the waiting room.
        pun.roomsButton = Many<RoomJoiner>("roomButton", 15, Panel("multiplayerRoomsPanel", t, out mc.multiplayerRoomsPanel));
        var waiting = Panel("multiplayerLobbyRoomPanel", t, out mc.multiplayerLobbyRoomPanel);
        pun.roomWaintingPanel = waiting;
        pun.textStartTime = Obj("textStartTime", waiting, typeof(Text)).GetComponent<Text>();
        // Each of the six player menus gets a Text child named "name", and the array holds the
        // menus' transforms.
        pun.playerMenus = Array.ConvertAll(Many<Image>("playerMenu", 6, waiting), i => { Obj("name", i.transform, typeof(Text)); return i.transform; });

        // ANT+ background scan: a result button per sensor found, each with its label.
        scan.boutons = Many<Button>("sensorFound", 8, Panel("backGroundScanningPanel", t, out mc.backGroundScanningPanel));
        // Each result button gets a Text child named "label".
        foreach (var b in scan.boutons) Obj("label", b.transform, typeof(Text));

        // Settings: the panel carries SettingsScript and SettingsMenuControl; its tabs switch the sub-panels on focus.
        var settings = Panel("settingsPanel", t, typeof(SettingsScript), typeof(SettingsMenuControl), typeof(SettingsPanelDown));
        mc.settingsPanel = settings.gameObject;
        var ss = settings.GetComponent<SettingsScript>();
        var smc = settings.GetComponent<SettingsMenuControl>();
        ss.strideTypeDropDown = Obj("strideTypeDropDown", settings, typeof(Dropdown)).GetComponent<Dropdown>();
        // The options' order fixes their indices from 0 ("ANT+ Footpod") to 11 ("Without sensor");
        // "choose strideTypeDropDown N" picks by this index.
        ss.strideTypeDropDown.AddOptions(new System.Collections.Generic.List<string> { "ANT+ Footpod", "ANT+ HR monitor", "Xiaomi MI 2 Band",
            "Garmin Watch", "BLE Speed Sensor", "ANT+ Power", "BLE Power", "All Bluetooth devices", "ANT+ FEC Trainer", "BLE FTMS Bike",
            "BLE FTMS Treadmill", "Without sensor" });
        // The caption Text is where the dropdown shows the chosen option.
        ss.strideTypeDropDown.captionText = Obj("caption", ss.strideTypeDropDown.transform, typeof(Text)).GetComponent<Text>();
        ss.AILevelSelectors = Many<Image>("AILevel", 20, settings);
        // Each of the twenty AI level images also gets an AILevelSelector.
        foreach (var i in ss.AILevelSelectors) i.gameObject.AddComponent<AILevelSelector>();
        ss.TableauPlayerSelector = Many<PlayerSelector>("player", 4, settings);
        // Each tab's SettingsMenuMove is set to a panel constant, and the tab's Button becomes
        // that panel's default selectable.
        smc.sensorDefaultSelectable = Tab("sensorTab", settings, SettingsMenuControl.SENSOR_PANEL);
        smc.HRFlicDefaultSelectable = Tab("hrFlicTab", settings, SettingsMenuControl.HR_FLIC_PANEL);
        smc.UploadDefaultSelectable = Tab("uploadTab", settings, SettingsMenuControl.UPLOAD_PANEL);
        smc.usersDefaultSelectable = Tab("usersTab", settings, SettingsMenuControl.USERS_PANEL);
        var create = Panel("playerCreatePanel", t, out mc.playerCreatePanel);
        mc.playerCreateDefaultButton = Click("createPlayerButton", create, ss.createPlayer);
        ss.createPInputField = Field("createPInputField", create, mc.playerCreateDefaultButton);
        // Cancel in the sensor ID fields moves to the sensor tab and the HR tab respectively.
        ss.strideIDTxt = Field("strideIDTxt", settings, smc.sensorDefaultSelectable);
        ss.HRIdTxt = Field("HRIdTxt", settings, smc.HRFlicDefaultSelectable);

        // The ANT+ search writes the sensor it finds into the settings' fields.
        search.ifStride = search.strideIdInput = ss.strideIDTxt;
        search.ifHR = ss.HRIdTxt;
        search.dropdownmenu = ss.strideTypeDropDown;

        // Sounds carried into the race.
        Obj("Music Handler", null, typeof(AudioSource));
        Obj("Sound Handler", null, typeof(AudioSource));

        Prefabs();
    }

    /// <summary>What PUNMenu loads from Resources for the waiting room: the environment and distance labels and the start buttons.</summary>
    static void Prefabs()
    {
        // Each name gets a factory that builds an object with an Image and a Text child named
        // "label". Each loop pass captures its own name, so every factory builds the right one.
        foreach (string name in new[] { "RoomEnvTrack", "RoomEnvSteeple", "RoomEnvTrail", "RoomEnvCastle", "RoomEnvSpace", "RoomDstInfo" })
            Engine.Resources[name] = Engine.AsAsset(() => { var go = new GameObject(name, typeof(RectTransform), typeof(Image)); Obj("label", go.transform, typeof(Text)); return go; });
        Engine.Resources["StartIn5MinButton"] = Engine.AsAsset(() => StartButton("StartIn5MinButton", "Start in 5 min", b => b.onSetInfo5Min()));
        Engine.Resources["StartIn1MinButton"] = Engine.AsAsset(() => StartButton("StartIn1MinButton", "Start in 1 min", b => b.onSetInfo1Min()));
    }

    /// <summary>
    /// The click action is given the InfoStartButton on the same object, so onClick runs the chosen
    /// setter on it.
    /// </summary>
    static GameObject StartButton(string name, string label, Action<InfoStartButton> click)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        var info = go.AddComponent<InfoStartButton>();
        go.GetComponent<Button>().onClick.AddListener(() => click(info));
        Obj("label", go.transform, typeof(Text)).GetComponent<Text>().text = label;
        return go;
    }

    /// <summary>
    /// Every object has a RectTransform, and a component already present is not added twice.
    /// </summary>
    static Transform Obj(string name, Transform parent, params Type[] components) => Fill.Child(name, parent, components);

    /// <summary>A panel: shown and hidden by its Animator's "Visible" bool.</summary>
    static Transform Panel(string name, Transform parent, params Type[] components)
    {
        // The Animator is what Commands.Show reads the "Visible" bool from to decide whether the
        // panel is on screen.
        var p = Obj(name, parent, typeof(Animator));
        foreach (var c in components) p.gameObject.AddComponent(c);
        return p;
    }

    static Transform Panel(string name, Transform parent, out GameObject field)
    {
        var p = Panel(name, parent);
        field = p.gameObject;
        return p;
    }

    static T[] Many<T>(string prefix, int n, Transform parent) where T : Component
    {
        var all = new T[n];
        // Names run from the prefix plus 0 upward, so Many with "d" and 8 makes d0 to d7.
        for (int i = 0; i < n; i++) all[i] = Obj(prefix + i, parent, typeof(T)).GetComponent<T>();
        return all;
    }

    static Button Click(string name, Transform parent, UnityEngine.Events.UnityAction action)
    {
        var b = Obj(name, parent, typeof(Button)).GetComponent<Button>();
        b.onClick.AddListener(action);
        return b;
    }

    /// <summary>An input field; Cancel while typing in it moves to the given button (SelectCustomButton).</summary>
    static InputField Field(string name, Transform parent, Selectable button)
    {
        // SelectCustomButton on the same object sends Cancel to the given button.
        var f = Obj(name, parent, typeof(InputField), typeof(SelectCustomButton));
        f.GetComponent<SelectCustomButton>().bottomButton = button;
        return f.GetComponent<InputField>();
    }

    static Selectable Tab(string name, Transform settings, int panel)
    {
        var tab = Obj(name, settings, typeof(Button), typeof(SettingsMenuMove));
        // type1 selects which settings sub-panel the tab opens on focus.
        tab.GetComponent<SettingsMenuMove>().type1 = panel;
        return tab.GetComponent<Button>();
    }

    static Slider Percent(string name, Transform parent)
    {
        var s = Obj(name, parent, typeof(Slider)).GetComponent<Slider>();
        // The range is 0 to 100, matching the percentages of the trainer resistance.
        s.minValue = 0; s.maxValue = 100;
        return s;
    }
}
