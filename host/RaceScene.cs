// A race scene (type + distance, e.g. "Track400"), as its objects stand in the game's assets: built by the host.
// Only what the race scripts need in particular is made here: the objects they find by name and tag, the components
// they fetch from other objects, the arrays at the lengths they index, the level's data and the positions; the
// racers and the prefabs of Resources (Player0..Player27, Petard). Every other inspector reference is filled by
// Fill (a blank object per field).
//
// The course: a stadium lap on flat ground (y = 0), run anticlockwise seen from above, the start at the beginning of
// the bottom straight, which runs along +x (the way the rabbits and enemies of the game move). Racers move 3 world
// units for a metre (MoveOnPath3: sp = speed * 3), so a race of d metres is L = 3d units along each lane. Six lanes,
// 2 units apart, all start side by side and each ends L units along itself, so the finish is staggered: one
// ArriveeCollider per lane, the inner lane's 3 units behind the start. A lane (Chemin) holds K + 3 waypoints: K
// segments from the start to its finish (MoveOnPath3 counts targets.Length - 3 of them for distanceTour) and two
// beyond it.
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class RaceScene
{
    public static readonly string[] Types = { "Track", "Steeple", "Trail", "Castle", "Space" };
    public static readonly string[] Distances = { "100", "400", "1000", "2000", "5000", "10000", "21097", "42195" };
    /// <summary>Every race scene that the menu and PUNMenu can load.</summary>
    public static string[] Names => Types.SelectMany(t => Distances.Select(d => t + d)).ToArray();

    const int Lanes = 6;
    const float LaneGap = 2f, UnitsPerMetre = 3f, Behind = 3f;

    static RaceScene()
    {
        // Set by the game when the race runs: the local player, its sensor components, a spline (none here).
        foreach (var f in new[] { "Niveau.joueurLocal", "Niveau.TableauJoueur", "MainMenuControl.ant_stride", "MobileInput.input", "InfoJoueursRace.joueurLocal",
                                  "SmoothFollow2D.target", "MoveOnPath3._antStride", "MoveOnPath3.follower", "ANT_Mobile_Stride_HR.sensor" })
            Fill.LeftEmpty.Add(f);
        Fill.LeftEmpty.Add("Niveau.haies"); // the Steeple scenes' hurdles are always there
    }

    public static void Build(string sceneName)
    {
        int type = Array.FindIndex(Types, t => sceneName.StartsWith(t));
        int dist = type < 0 ? -1 : Array.IndexOf(Distances, sceneName.Substring(Types[type].Length));
        if (dist < 0) { Debug.LogError("No race scene named " + sceneName); return; }
        var c = new Course(float.Parse(Distances[dist]) * UnitsPerMetre, type == 2 ? 4f : 0f); // the Trail has a hill
        int numero = type * 8 + dist + 1; // as Preferences.numNiveauToNom
        bool riding = Preferences.Instance.ridingMode;

        GameObject[] solo = Prefabs(type, dist, riding);
        new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));

        // "Parametres": the level. Its Awake sizes the race arrays from waypoints.
        var parametres = new GameObject("Parametres");
        var niv = parametres.AddComponent<Niveau>();
        parametres.AddComponent<NiveauGoogle>();
        niv.numero = numero;
        niv.distanceTour = c.L;
        niv.distanceEntreJoueurs = LaneGap;
        niv.waypoints = Enumerable.Range(0, Lanes).Select(i => Lane(c, i)).ToArray();
        niv.playerPrefabs = solo;
        niv.nbRabbitMax = type == 0 || type == 2 ? 3 : 0;
        var pn = new GameObject("ParametresNiveau").AddComponent<ParametresNiveau>();
        pn.num = numero;
        pn.distancetour = niv.distanceTour;

        var ground = Box("Ground", null, new Vector3(0, -0.5f, 0), new Vector3(c.S + 2 * c.R(Lanes) + 20, 1, 2 * c.R(Lanes) + 20)).transform;
        if (c.Hill > 0) // the hill's ground: steps that the racers climb (CharacterController.stepOffset)
            for (float u = 0; u < c.S; u += 2)
                if (c.Height(u + 1) > 0)
                    Box("Hill", ground, new Vector3(c.S / 2 - u - 1, c.Height(u + 1) / 2, (c.R0 + c.R(Lanes - 1)) / 2),
                        new Vector3(2, c.Height(u + 1), c.R(Lanes - 1) - c.R0 + 4));
        var arrivee = new GameObject("Arrivee");
        for (int i = 0; i < Lanes; i++)
            Box("ArriveeLane" + i, arrivee.transform, c.Point(i, c.L, out _) + Vector3.up, new Vector3(1.5f, 2, 1.5f), true)
                .gameObject.AddComponent<ArriveeCollider>();

        // The AI racers, one per lane after the player's (Niveau gives them their slots).
        for (int i = 1; i < Lanes; i++)
        {
            var ai = Racer("AI Player " + i, "OtherPlayers", riding, null);
            ai.AddComponent<AISpeedModifier>();
            ai.transform.position = c.Point(i, 0, out Vector3 dir);
            ai.transform.rotation = Quaternion.LookRotation(dir);
        }

        Interface(niv);
        var cam = new GameObject("Player Camera", typeof(Camera)) { tag = "MainCamera" };
        cam.AddComponent<SmoothFollow2D>();
        var second = new GameObject("SecondCamera", typeof(Camera)) { tag = "SecondCamera" };
        second.AddComponent<SmoothFollow2D>().isSecondCamera = true;
        var pun = new GameObject("PUNManager");
        pun.AddComponent<PhotonView>().viewID = 2;
        pun.AddComponent<PUNMultiplayerManager>();
        new GameObject("Music Handler", typeof(AudioSource));
        new GameObject("Sound Handler", typeof(AudioSource));
        new GameObject("Analytics").AddComponent<CrashlyticsInit>();

        niv.nbHaies = Environment(type, c, niv);
        pn.nbHaies = niv.nbHaies;
        Fill.All(); // inside the build, so that every field is set before the first Awake
    }

    // ---- the course --------------------------------------------------------------------------------------------

    sealed class Course
    {
        public readonly float L, S, R0, Hill;
        public readonly int K;
        public const float Ramp = 40f;  // a hill's climb and descent, each 20 steps of 2 units (10 %)
        public Course(float length, float hill)
        {
            L = length;
            Hill = hill;
            S = 0.4f * L;                                // each straight
            R0 = (L - 2 * S + Behind) / (2 * Mathf.PI);  // the inner lane is Behind units longer than the race
            K = Mathf.Clamp(Mathf.RoundToInt(L / 30f), 24, 120);
        }
        public float R(int lane) => R0 + LaneGap * lane;

        /// <summary>The point of a lane at arc s from the start, and the way the racers run there.</summary>
        public Vector3 Point(int lane, float s, out Vector3 dir)
        {
            float r = R(lane), half = Mathf.PI * r, p = 2 * S + 2 * half;
            s = ((s % p) + p) % p;
            if (s < S) { dir = Vector3.right; return new Vector3(-S / 2 + s, 0, -r); }
            if ((s -= S) < half) return Arc(S / 2, -Mathf.PI / 2 + s / r, r, out dir);
            if ((s -= half) < S)
            {
                dir = new Vector3(-1, (Height(s + 0.5f) - Height(s - 0.5f)), 0).normalized;
                return new Vector3(S / 2 - s, Height(s), r);
            }
            return Arc(-S / 2, Mathf.PI / 2 + (s - S) / r, r, out dir);
        }

        static Vector3 Arc(float cx, float a, float r, out Vector3 dir)
        {
            dir = new Vector3(-Mathf.Sin(a), 0, Mathf.Cos(a));
            return new Vector3(cx + r * Mathf.Cos(a), 0, r * Mathf.Sin(a));
        }

        /// <summary>The hill of the top straight: the height at u units along it, up a ramp, over a plateau of
        /// Ramp units and down, in the middle of the straight.</summary>
        public float Height(float u)
        {
            float a = S / 2 - 1.5f * Ramp;
            float climb = Mathf.Min(Mathf.Clamp01((u - a) / Ramp), Mathf.Clamp01((a + 3 * Ramp - u) / Ramp));
            return Hill * climb;
        }

        /// <summary>A point on the bottom straight, at x units after the start, across the lanes by z (0: lane 0).</summary>
        public Vector3 Straight(float x, float y = 0, float z = 0) => new Vector3(-S / 2 + x, y, -R0 - z);
    }

    static Chemin Lane(Course c, int lane)
    {
        var chemin = new GameObject("Chemin" + lane).AddComponent<Chemin>();
        for (int j = 0; j < c.K + 3; j++)
        {
            var wp = new GameObject("Waypoint" + j).transform;
            wp.SetParent(chemin.transform, false);
            wp.position = c.Point(lane, j * c.L / c.K, out Vector3 dir);
            wp.rotation = Quaternion.LookRotation(dir);
        }
        return chemin;
    }

    // ---- the racers and the prefabs ----------------------------------------------------------------------------

    /// <summary>Resources: Player0..27 for PhotonNetwork.Instantiate (0-6 and 7-13 runners and riders of the Castle
    /// and short Space levels, 14-27 of the others), Petard and the blast of a firecracker or a destructible.
    /// Returns Niveau's solo prefabs by character: the level's racers without the network components.</summary>
    static GameObject[] Prefabs(int type, int dist, bool riding)
    {
        return Engine.AsAsset(() =>
        {
            GameObject Blast(string name, bool fromLevel)
            {
                var blastZone = Box(name, null, Vector3.zero, new Vector3(24, 4, 4)).gameObject;
                blastZone.tag = "Enemy";
                blastZone.AddComponent<Rigidbody>().isKinematic = true; // so that it meets what stands in it
                blastZone.AddComponent<PhotonView>();
                blastZone.AddComponent<impactPetard>().fromLevel = fromLevel;
                blastZone.AddComponent<DureeVie>().dureeVie = 5f;
                return blastZone;
            }
            var zone = Blast("PetardZone", false);
            Engine.Resources["LevelBlastZone"] = Blast("LevelBlastZone", true); // a level's item gives no point
            var blast = new GameObject("Explosion");
            blast.AddComponent<DureeVie>().dureeVie = 1f;
            var petard = Box("Petard", null, Vector3.zero, Vector3.one * 0.5f, true).gameObject;
            petard.tag = "Petard";
            petard.AddComponent<PhotonView>();
            var p = petard.AddComponent<Petard>();
            p.seuilTime = 1f;
            p.dureeExplosion = 1f;
            p.particules = blast;
            p.colliderZone = zone;
            Engine.Resources["Petard"] = petard;
            for (int n = 0; n < 28; n++)
            {
                bool bike = n % 14 >= 7;
                Engine.Resources["Player" + n] = Racer("Player" + n, "Player", bike, petard, true);
            }
            int first = (type == 3 || (type == 4 && (dist == 1 || dist == 2)) ? 0 : 14) + (riding ? 7 : 0);
            return Enumerable.Range(first, 7).Select(n => Racer("Player" + n, "Player", riding, petard, false)).ToArray();
        });
    }

    /// <summary>A racer as its prefab stands: the player's ("Player") with its sensor, records and actions, or an AI
    /// racer ("OtherPlayers"); an online one registers itself (NetworkPlayer, before its mover starts). The
    /// character controller's pivot is at the feet.</summary>
    static GameObject Racer(string name, string tag, bool bike, GameObject petard, bool network = false)
    {
        var go = new GameObject(name) { tag = tag };
        var cc = go.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        var anim = go.AddComponent<Animator>();
        if (bike) anim.currentState = "Ride"; // the riders' default state
        var pe = go.AddComponent<PlayerExtras>();
        pe.kSpeed = 1f; pe.kJump = 1f; pe.kEndurance = 1f; pe.kRecovery = 3f;
        pe.shirts = new Material[0]; pe.helmets = new Material[0]; pe.dossards = new TMP_Text[0];
        pe.petard = petard;
        if (network) { go.AddComponent<PhotonView>(); go.AddComponent<NetworkPlayer>(); }
        go.AddComponent<MoveOnPath3>().isBike = bike;
        go.AddComponent<RideSpeed>();
        if (tag != "Player") return go;
        var ant = go.AddComponent<ANT_Mobile_Stride_HR>();
        ant.textDst = new GameObject("Dstjl", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        ant.textDst.transform.SetParent(go.transform, false);
        go.AddComponent<sauvegarderFIT>();
        go.AddComponent<StravaMailService>();
        go.AddComponent<ChangeLine>();
        go.AddComponent<ColliderManager>();
        go.AddComponent<Health>();
        go.AddComponent<VirtualPowerCalc>();
        go.AddComponent<FlicButtonClic>();
        go.AddComponent<RescaleCharacter>();
        if (bike)
            foreach (var w in new[] { "FrontWheel", "RearWheel" })
            {
                var wheel = new GameObject(w);
                wheel.transform.SetParent(go.transform, false);
                wheel.AddComponent<BMXWheel>().rear = w == "RearWheel";
            }
        return go;
    }

    // ---- the interface -----------------------------------------------------------------------------------------

    static void Interface(Niveau niv)
    {
        var ui = new GameObject("Interface", typeof(RectTransform), typeof(Canvas));
        var mmc = ui.AddComponent<MainMenuControl>();
        ui.AddComponent<DataBaseManager>();
        var pig = ui.AddComponent<PlayerInGameManager>();
        var cig = ui.AddComponent<ClientInGameManager>();
        ui.AddComponent<UIInGameActivator>();
        Transform t = ui.transform;

        // The head-up display, which "i" hides and shows (mmc.ui).
        mmc.ui = UI("ui", t).gameObject;
        Transform hud = mmc.ui.transform;
        foreach (var n in new[] { "HRjl", "Speedjl", "Cadjl", "Kcaltxtjl", "Stepsttxtjl" }) UI(n, hud, typeof(Text));
        UI("SpeedIndicator", hud, typeof(Text)).gameObject.tag = "SpeedIndicator";
        Button("AISpeedButton-", hud, "-", () => { mmc.dicreaseAISPeed(); mmc.setAISpeed(); });
        Button("AISpeedlButton+", hud, "+", () => { mmc.increaseAISpeed(); mmc.setAISpeed(); });
        UI("BandeauBas", hud, typeof(InfoJoueursRace)).GetComponent<InfoJoueursRace>().lignes = new Text[Lanes];
        // The touch buttons and the keys of the race, with the help shown until the first action. Part of what "i"
        // hides (MobileInput hides, UIInGameActivator shows again while MobileInput is hidden with it).
        UI("Mobile Canvas", hud, typeof(MobileInput), typeof(AfficheBouton)).GetComponent<AfficheBouton>().aidesBoutons = new GameObject[2];
        var ti = UI("TrainingIndicator", hud, typeof(Image), typeof(TrainingIndicator)).GetComponent<TrainingIndicator>();
        ti.fondPuissance = UI("fondPuissance", ti.transform, typeof(Image)).GetComponent<Image>();
        ti.consigneText = UI("consigneText", ti.transform, typeof(Text)).GetComponent<Text>();
        ti.tempsText = UI("tempsText", ti.transform, typeof(Text)).GetComponent<Text>();
        // The session's profile chart, drawn at the start, and the marker (a hidden template) dropped on it every 5 s.
        ti.workoutArea = (RectTransform)UI("workoutArea", ti.transform);
        ti.workoutArea.sizeDelta = new Vector2(300, 90);
        ti.point = UI("point", ti.transform, typeof(Image)).gameObject;
        ti.point.SetActive(false);

        mmc.inGameInfoPanel = Panel("inGameInfoPanel", t, null);
        mmc.inGameInfoText = UI("inGameInfoText", mmc.inGameInfoPanel.transform, typeof(Text)).GetComponent<Text>();

        // The end of the race: the results, the spinner that waits for the FIT file's save, mail and upload, and
        // the buttons it shows then.
        mmc.finJeuPanel = Panel("finJeuPanel", t, "Results");
        Transform fin = mmc.finJeuPanel.transform;
        niv.texteResultats = UI("resultats", fin, typeof(Text)).GetComponent<Text>();
        UI("CommentaireResults", fin, typeof(Text));
        ti.finalArea = (RectTransform)UI("finalArea", fin, typeof(Animator)); // the final chart, shown at the finish
        ti.finalArea.sizeDelta = new Vector2(600, 300);
        var rs = UI("temoinFinJeu", fin, typeof(RotateSample)).GetComponent<RotateSample>();
        mmc.temoinFinJeu = rs;
        rs.mmc = mmc;
        rs.boutonMain = Button("menuButton", fin, "Menu", mmc.verifierSiEnregistrerStrava).gameObject;
        rs.boutonReplay = Button("replayButton", fin, "Replay", mmc.replayLocalGame).gameObject;
        mmc.finJeuDefaultButton = rs.boutonMain.GetComponent<Button>();

        mmc.quitPanel = Panel("quitPanel", t, "Quit the race?");
        Transform q = mmc.quitPanel.transform;
        mmc.quitterMileuDefaultSelectable = Button("quitButton", q, "Quit", mmc.verifierSiEnregistrerStrava);
        Button("backButton", q, "Back", mmc.hideQuitPanel);
        Button("liteModeButton", q, "Lite mode", mmc.LiteModeButtonClick);
        Button("muteButton", q, "Music", mmc.rendreMuet);
        Button("viewButton", q, "Camera", mmc.changeView);
        Button("uturnSettingsButton", q, "U-turns", mmc.showUTurnPanel);
        Button("AISpeedSettingsButton", q, "AI level", mmc.showAISpeedPanel);
        Button("FTPSettingsButton", q, "FTP", mmc.afficherFTPPanel);
        Button("userButton", q, "User", mmc.showChangeUserPanel);

        mmc.noSensorPanel = Panel("noSensorPanel", t, "No sensor found: play without a sensor?");
        mmc.noANTUSBPanel = Panel("noANTUSBPanel", t, "No ANT+ USB stick found");
        mmc.noBLED112Panel = Panel("noBLED112Panel", t, "Bluegiga BLED112 USB key not found");
        mmc.uturnPanel = Panel("uturnPanel", t, "U-turns with the sensor");
        mmc.AISpeedPanel = Panel("AISpeedPanel", t, "AI level");
        mmc.AISpeedInputField = UI("AISpeedInputField", mmc.AISpeedPanel.transform, typeof(InputField)).GetComponent<InputField>();
        mmc.aiSpeedText = UI("aiSpeedText", hud, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        mmc.FTPPanel = Panel("FTPPanel", t, "FTP (W)");
        mmc.FTPInputField = UI("FTPInputField", mmc.FTPPanel.transform, typeof(InputField)).GetComponent<InputField>();
        mmc.Run1hPanel = Panel("Run1hPanel", t, "1-hour run speed (km/h)");
        mmc.Run1hInputField = UI("Run1hInputField", mmc.Run1hPanel.transform, typeof(InputField)).GetComponent<InputField>();

        // In-race accounts: the user's log-in, creation and change panels, and the client's log-in.
        mmc.logInUserPanel = Panel("logInUserPanel", t, "User log-in");
        Transform li = mmc.logInUserPanel.transform;
        pig.pseudoLogInIF = Field("userPseudo", li);
        pig.passLogInIF = Field("userPass", li);
        mmc.logInUserDefaultButton = Button("userLogInButton", li, "Log in", pig.wantToLogIn);
        mmc.createUserPanel = Panel("createUserPanel", t, "New user");
        Transform cu = mmc.createUserPanel.transform;
        pig.pseudoCreationIF = Field("newUserPseudo", cu);
        pig.nameCreationIF = Field("newUserName", cu);
        pig.firstNameCreationIF = Field("newUserFirstName", cu);
        pig.mailCreationIF = Field("newUserMail", cu);
        pig.passCreationIF = Field("newUserPass", cu);
        pig.nameAgreeCreationT = UI("newUserNameAgree", cu, typeof(Toggle)).GetComponent<Toggle>();
        pig.newsletterAgreeCreationT = UI("newUserNewsletter", cu, typeof(Toggle)).GetComponent<Toggle>();
        mmc.createUserDefaultButton = Button("userCreateButton", cu, "Create", pig.wantToCreatePlayer);
        mmc.changeUserPanel = Panel("changeUserPanel", t, "Who runs next?");
        Transform ch = mmc.changeUserPanel.transform;
        mmc.changeUserDefaultButton = Button("changeLogInButton", ch, "Log in", () => { mmc.hideChangeUserPanel(); mmc.showLogInUserPanel(); });
        Button("changeCreateButton", ch, "New user", () => { mmc.hideChangeUserPanel(); mmc.showCreateUserPanel(); });
        Button("changeReplayButton", ch, "Replay", mmc.forceReplayLocalGame);
        // The client's log-in stands on the same panel; once logged in, the client is asked for the user's.
        cig.mailLogInIF = Field("clientMail", ch);
        cig.passLogInIF = Field("clientPass", ch);
        cig.autoLoginT = UI("clientAutoLogin", ch, typeof(Toggle)).GetComponent<Toggle>();
        Button("clientLogInButton", ch, "Client log-in", cig.wantToLogIn);
        cig.connectionText = UI("connectionText", hud, typeof(Text)).GetComponent<Text>();
    }

    static Transform UI(string name, Transform parent, params Type[] components) => Fill.Child(name, parent, components);

    /// <summary>A panel, shown and hidden through its Animator's "Visible", with its title.</summary>
    static GameObject Panel(string name, Transform parent, string title)
    {
        var panel = UI(name, parent, typeof(Animator)).gameObject;
        if (title != null) UI("title", panel.transform, typeof(Text)).GetComponent<Text>().text = title;
        return panel;
    }

    static Button Button(string name, Transform parent, string label, UnityEngine.Events.UnityAction click)
    {
        var b = UI(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
        b.targetGraphic = b.GetComponent<Image>();
        b.onClick.AddListener(click);
        UI("label", b.transform, typeof(Text)).GetComponent<Text>().text = label;
        return b;
    }

    static InputField Field(string name, Transform parent) => UI(name, parent, typeof(InputField)).GetComponent<InputField>();

    static BoxCollider Box(string name, Transform parent, Vector3 position, Vector3 size, bool trigger = false)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = position;
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return box;
    }

    // ---- what the environment holds ----------------------------------------------------------------------------

    /// <summary>The obstacles, pickups, generators and scenery: on the bottom straight, in the player's lane
    /// (lane 0) unless they cross the track. Returns the number of hurdles.</summary>
    static int Environment(int type, Course c, Niveau niv)
    {
        var decor = new GameObject("Decor").transform;

        // Pickups and obstacles met in the first seconds of every race, then a row of coins (enough for a bomb).
        Pickup<Coin>("Coin", decor, c.Straight(12, 1));
        for (int i = 0; i < 25; i++) Pickup<Coin>("Coin" + i, decor, c.Straight(56 + 2 * i, 1));
        Box("TriggerDamage", decor, c.Straight(18, 1), new Vector3(1, 2, 1.2f), true).gameObject.AddComponent<TriggerDamage>().damage = 1;
        Pickup<Heart>("Heart", decor, c.Straight(24, 1));
        var indicator = Box("DirectionIndicator", decor, c.Straight(30, 1), new Vector3(0.5f, 2, 1.2f));
        indicator.tag = "DirectionIndicator";
        indicator.transform.rotation = Quaternion.LookRotation(Vector3.back); // right = -x: sends the racer on along +x
        Box("Barrier", decor, c.Straight(34, 1.2f), new Vector3(0.3f, 0.4f, 1.2f)).gameObject.AddComponent<ResetRotation>();
        Box("EndForceAngle", decor, c.Straight(36, 1), new Vector3(1, 2, 1.2f), true).gameObject.AddComponent<EndForceAngle>().angle = 10f;
        Box("Resistance", decor, c.Straight(38, 1), new Vector3(1, 2, 1.2f), true).gameObject.AddComponent<VariateurResistance>().value = 10f;
        var light = Box("LightZone", decor, c.Straight(40, 1), new Vector3(4, 2, 1.2f), true).gameObject.AddComponent<ActivateGOfromPlayer>();
        light.Object = new GameObject("Lights");
        light.Object.transform.SetParent(light.transform, false);
        Box("SpeedReductor", decor, c.Straight(c.S - 20, 1), new Vector3(1, 2, 1.2f), true).gameObject.AddComponent<SpeedReductor>();

        // Crates: the explosive crate's model is the Space one on levels 33-40; the destructible one explodes when
        // an enemy or a firecracker's blast ("Enemy") meets it.
        var caisse = new GameObject("CaisseExplosiv").AddComponent<CaisseExplosiv>();
        caisse.transform.SetParent(decor, false);
        caisse.transform.position = c.Straight(46, 0, -3);
        caisse.models = new[] { "Crate", "SpaceCrate" }.Select(n => Model(n, caisse.transform)).ToArray();
        caisse.materials = new Material[2];
        var destructible = Box("Destructible", decor, c.Straight(50, 1, 0.8f), new Vector3(1, 2, 0.8f), true).gameObject.AddComponent<Descructible>();
        destructible.colliderZone = (GameObject)Engine.Resources["LevelBlastZone"];

        // Scenery: the sign with the distance to go, a screen, spinning and rescaled objects, the waypoint marker.
        var sign = new GameObject("DotMatrixSign", typeof(SpriteRenderer)).AddComponent<DotMatrixDisplayClignotant>();
        sign.transform.SetParent(decor, false);
        sign.transform.position = c.Straight(0, 4, -4);
        sign.indicateurDistance = true;
        sign.distanceToGo = 2.5f * c.L / UnitsPerMetre / 1000f; // 2.5 a kilometre when running
        sign.cadreImage = sign.GetComponent<SpriteRenderer>();
        var screen = UI("Screen", decor, typeof(Image), typeof(animateGIF)).GetComponent<animateGIF>();
        screen.frames = new Sprite[4];
        screen.gameObject.tag = "LiteObject";
        var screen2 = UI("ScreenOnline", decor, typeof(Image), typeof(animateGIFMultiplayer)).GetComponent<animateGIFMultiplayer>();
        screen2.frames = new Sprite[4];
        screen2.frames2 = new Sprite[6];
        screen2.gameObject.tag = "LiteObject";
        var trophy = Scenery("Trophy", decor, c.Straight(6, 0, -5), typeof(rotationY), typeof(ObjectRescaler)).GetComponent<ObjectRescaler>();
        trophy.normalScale = 1f;
        trophy.rescaledScale = 0.6f;
        Scenery("Fan", decor, c.Straight(8, 3, -5), typeof(rotationSimple));
        UI("Logo", decor, typeof(Image), typeof(modifyTransparency)).GetComponent<modifyTransparency>().alpha = 0.5f;
        UI("Counter", decor, typeof(Text), typeof(Counter));
        Scenery("Flag", decor, c.Straight(2, 0, -5), typeof(DureeVie)).GetComponent<DureeVie>().dureeVie = 600f;
        Scenery("WaypointMarker", decor, c.Straight(0, 0, 0), typeof(MeshRenderer), typeof(WaypointMaterialChange));

        // What each environment holds besides.
        int hurdles = 0;
        var haies = new GameObject("Haies").transform;
        haies.SetParent(decor, false);
        if (type == 0) niv.haies = haies.gameObject; // the Track's, which Niveau shows for a steeple only
        if (type <= 1) // Track and Steeple: a hurdle in each lane, on both straights
            for (float x = 40; x < c.S - 5; x += 40)
                foreach (bool top in new[] { false, true })
                {
                    for (int lane = 0; lane < Lanes; lane++)
                    {
                        var haie = new GameObject("Haie" + hurdles + "-" + lane, typeof(Animator)).transform;
                        haie.SetParent(haies, false);
                        haie.position = top ? new Vector3(c.S / 2 - x, 0, c.R0 + LaneGap * lane) : c.Straight(x, 0, LaneGap * lane);
                        Box("barre", haie, haie.position + new Vector3(0, 0.5f, 0), new Vector3(0.3f, 1, LaneGap)).gameObject.AddComponent<ContactHaie>();
                    }
                    hurdles++;
                }
        if (type == 0 || type == 2) // Track and Trail: rabbits to catch, ahead on the player's lane
        {
            var rabbits = new GameObject("RabbitGenerator").AddComponent<RabbitGenerator>();
            rabbits.transform.SetParent(decor, false);
            rabbits.transform.position = c.Straight(Mathf.Min(100, c.S - 10));
            rabbits.enemy = Critter("Rabbit", typeof(RabbitScript));
            rabbits.intervaleCreation = 4f;
            rabbits.rotation = new Vector3(0, -90, 0);
            rabbits.overrideTempsXxValues = true;
            rabbits.temps = 10f;
            rabbits.xx = 60f;
        }
        // Trail, Castle and Space: enemies that run at the racers; on the Trail, short of the rabbits' run, since a
        // rabbit reads the parent of what it touches, which an enemy has not
        if (type >= 2)
        {
            var enemies = new GameObject("EnemyGenerator").AddComponent<EnemyGenerator>();
            enemies.transform.SetParent(decor, false);
            enemies.transform.position = c.Straight(type == 2 ? 36 : Mathf.Min(80, c.S - 10));
            enemies.enemy = Critter("Enemy", typeof(moveToStart), typeof(RespawnPoint), typeof(EnemyAttack));
            enemies.jumper = Engine.AsAsset(() => new GameObject("Jumper", typeof(FollowEnemy)));
            enemies.intervaleCreation = 6f;
            enemies.rotation = new Vector3(0, -90, 0);
            enemies.overrideTempsXxValues = true;
            enemies.temps = 20f;
            enemies.xx = 100f;
        }
        return hurdles;
    }

    static void Pickup<T>(string name, Transform parent, Vector3 position) where T : Collectable
    {
        var holder = new GameObject(name + "Pickup").transform;
        holder.SetParent(parent, false);
        holder.position = position;
        var item = Box(name, holder, position, new Vector3(1, 2, 1.2f), true).gameObject.AddComponent<T>();
        item.rotationVector = Vector3.up;
        item.spinSpeed = 90f;
    }

    static GameObject Model(string name, Transform parent)
    {
        var m = new GameObject(name, typeof(MeshRenderer));
        m.transform.SetParent(parent, false);
        m.GetComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        m.SetActive(false);
        return m;
    }

    static GameObject Scenery(string name, Transform parent, Vector3 position, params Type[] components)
    {
        var go = new GameObject(name, components) { tag = "LiteObject" };
        go.transform.SetParent(parent, false);
        go.transform.position = position;
        return go;
    }

    /// <summary>A rabbit or an enemy prefab: it runs along -x on the ground, with a trigger ahead of it (a rabbit
    /// turns when the player reaches it, an enemy's attack shows) and a solid body that the racers run into.</summary>
    static GameObject Critter(string name, params Type[] components) => Engine.AsAsset(() =>
    {
        var go = new GameObject(name, typeof(Animator)) { tag = name == "Enemy" ? "Enemy" : "Untagged" };
        var trigger = go.AddComponent<BoxCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        trigger.size = new Vector3(1.2f, 2, 4); // turned to run along -x: 4 long on the way, 1.2 across
        var body = go.AddComponent<SphereCollider>();
        body.center = new Vector3(0, 0.5f, 0);
        body.radius = 0.5f;
        if (name == "Enemy")
        {
            var rb = go.AddComponent<Rigidbody>();
            rb.useGravity = false;
            go.AddComponent<DureeVie>().dureeVie = 30f;
        }
        foreach (var t in components) go.AddComponent(t);
        if (name == "Enemy")
        {
            go.GetComponent<RespawnPoint>().ennemyMobile = true;
            go.GetComponent<Animator>().transitions["mourir"] = "Mort";
        }
        return go;
    });
}
