/*
 * Runs whole races in the game's scenes and checks what the player sees, what is saved and what is
 * sent. Each test sets preferences, feeds simulated sensor readings, keys and method calls as
 * command strings through Do, loads a level, and lets simulated time pass with wait or WaitUntil.
 * It then reads the level (Niv), the local racer (Local), the sensor values, the UI and the log.
 * The engine, the helpers and the back-end server come from the inherited RaceWorld.
 * Preferences.Instance and PlayerPrefs are set before Load so that the scene reads them, and they
 * are read back after the waits.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using ANT_Managed_Library;
using Leguar.DotMatrix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 16 to 32 of JOBS.md (the race), one test a job, then the rules, branches and error paths they rest
/// on.</summary>
public class RaceJobsTests : RaceWorld
{
    // ---- the jobs ----------------------------------------------------------------------------------------------

    [Fact] // 16, and 32 (the scene's CrashlyticsInit starts with it), and issue 6: a solo race from its first reading to the results
    public void Job16_AntFootpodRaceStartsAtTheFirstReadingAndEndsInTheResults()
    {
        // The footpod is set up but has sent no reading yet, so two seconds pass with the start
        // not given and the race clock still at zero.
        FootpodRace("Track100");
        Do("wait 2");
        Assert.False(Niv.depart_donne);
        Assert.Equal(0f, Niv.ftemps_course);

        // The first reading, 3.5 m/s, starts the race. The speed label shows it in km/h, 3.5 × 3.6
        // = 12.6. In the 5 s wait the run covers about 3.5 × 5 × 3 = 52.5 units, and the clock
        // shows 4.5 to 5 s because the start falls inside that wait.
        Do("ant footpod 3.5", "wait 5");
        Assert.True(Niv.depart_donne);
        Assert.InRange(Niv.ftemps_course, 4.5f, 5f);
        Assert.Equal("12.6", TextOf("Speedjl"));
        // The six racers hold ranks 1 to 6, each rank once, in any order.
        Assert.Equal(Enumerable.Range(1, 6), Niv.TableauJoueur.Select(p => p.rang).OrderBy(r => r));
        Assert.InRange(Local.distanceParcourue, 42f, 54f); // world units, 3 a metre

        Do("wait 35");
        Assert.True(Niv.finJoueur[0]);
        // Player 1 maps to index 0 of tempsFinaux, and the local final time is written there at
        // the finish.
        Assert.Equal(Local.ftempsFinal, Niv.tempsFinaux[0]);
        Assert.InRange(Local.ftempsFinal, 28f, 36f); // 100 m at 3.5 m/s, slowed by the level's obstacles
        Assert.Equal(Local.classementFinal, Local.rang);
        // A second finish call for player 1, with 1 s, must leave the recorded time and the single
        // log line as they are, so a finish is taken only once.
        Niv.Cmd_arriveeJoueur(1, 1f, false);
        Assert.Equal(Local.ftempsFinal, Niv.tempsFinaux[0]);
        Assert.Single(Log, l => l.StartsWith("Arrivee joueur 1 "));
        Assert.True(Shown("finJeuPanel"));
        // The results text writes the time with two decimals in the invariant culture, so 31.2 s
        // reads "0:31.20", followed by the rank out of the six racers.
        Assert.Equal("Track 100m\nTime : 0:" + Local.ftempsFinal.ToString("00.00", System.Globalization.CultureInfo.InvariantCulture) +
                     "\nRank : " + Local.classementFinal + "/6", TextOf("resultats"));
        NoErrors();
    }

    [Fact] // 17
    public void Job17_BluetoothSensorRaceThroughTheBLED112Library()
    {
        // strideType 4 selects the Bluetooth sensor path, fed here by the simulated dongle. At 3.5
        // m/s the run covers 10.5 units a second, so reaching 18 units needs at least 1.7 s of
        // running inside the 3 s wait.
        Settings(("strideType", 4));
        Do("ble dongle on", "ble device on", "ble speed 3.5", "ble hr 140", "ble cadence 85");
        Load("Track100");
        Do("wait 3");
        Assert.True(Niv.depart_donne);
        Assert.Equal("140", TextOf("HRjl"));
        Assert.Equal("85", TextOf("Cadjl"));
        Assert.Equal("12.6", TextOf("Speedjl"));
        Assert.InRange(Local.distanceParcourue, 18f, 36f);
        NoErrors();
    }

    [Fact] // 18
    public void Job18_RaceWithoutASensorAtTheManualSpeed()
    {
        Load("Track100");
        // The no-sensor button starts the race at once at 2.777 m/s, which is about 10 km/h.
        Do("wait 1", "call Interface MainMenuControl playWithoutSensorButtonClick", "wait 1");
        Assert.True(Niv.depart_donne);
        Assert.Equal(2.777f, Sensor.valeurSpeed);
        // Each key up or down moves the speed by 0.13888 m/s, half a km/h. Two ups and one down
        // leave one step, 2.777 + 0.139 ≈ 2.916, compared to three decimals.
        Do("key up", "key up", "key down");
        Assert.Equal(2.777f + 0.13888f, Sensor.valeurSpeed, 3);
        NoErrors();
    }

    [Fact] // 19
    public void Job19_AIRacersTheirLevelAndRabbitsToCatch()
    {
        // Index 1 of TableauJoueur is an AI racer. Pressing key up during the race sets its level
        // to 7 and multiplies its kSpeed by 1.1.
        FootpodRace("Track100", 3.5f);
        var ai = Niv.TableauJoueur[1];
        float k = ai.kSpeed;
        Do("key up", "wait 0.1");
        Assert.Equal(7, ai.GetComponent<AISpeedModifier>().ailevel);
        Assert.Equal(k * 1.1f, ai.kSpeed, 3);
        WaitUntil(() => Local.nbRabbitCatched == 1, 15);
        Assert.Equal("You catched the rabbit : 2 extra point !", Mmc.inGameInfoText.text);
        NoErrors();
    }

    [Fact] // 20
    public void Job20_RaceActionsJumpLaneChangeUTurnAndFirecracker()
    {
        Settings(("firstJumpDone", 1));
        FootpodRace("Track400", 5f);
        // One bomb is given just before the firecracker key. Throwing it spends it, taking the
        // count from 1 to 0, and records one impact.
        Preferences.Instance.nbBombes = 1;
        Do("key Jump", "wait 0.2");
        // The jump lifts the runner above 1 unit within 0.2 s. Left shift then moves it to lane 1,
        // and the U-turn key clears sensDirect, so it runs back along its path.
        Assert.True(Player.transform.position.y > 1f);
        Do("wait 1", "key left shift", "wait 1.5");
        Assert.Equal(1, Player.GetComponent<ChangeLine>().num);
        Do("wait 10", "key Petard", "wait 6");
        Assert.Equal(0, Preferences.Instance.nbBombes);
        Assert.Equal(1, Local.nbImpactPetard);
        Do("key UTurn", "wait 0.5");
        Assert.False(Player.GetComponent<MoveOnPath3>().sensDirect);
        NoErrors();
    }

    [Fact] // 20: back along the track (U-turn), a lane change to a lane of fewer waypoints than the one reached
    public void ALaneChangeRunningBackReachesAShorterLane()
    {
        Settings(("firstJumpDone", 1));
        FootpodRace("Track400", 5f);
        // After 10 s at 5 m/s the runner turns back with its current waypoint past 3. The set
        // command then cuts Chemin1 to three waypoints, fewer than the index reached, and the test
        // expects the lane change to still land in lane 1 without errors.
        Do("wait 10", "key UTurn", "wait 1");
        Assert.True(Player.GetComponent<MoveOnPath3>().currentWaypoint > 3);
        Do("set Chemin1 Chemin targets Chemin1/Waypoint0;Chemin1/Waypoint1;Chemin1/Waypoint2", "key right shift", "wait 1.5");
        Assert.Equal(1, Player.GetComponent<ChangeLine>().num);
        NoErrors();
    }

    [Fact] // 21
    public void Job21_ObstaclesAndPickupsOnTheWay()
    {
        FootpodRace("Track100", 3.5f);
        int coins = Preferences.Instance.nbPieces;
        // At 3.5 m/s the damage zone is met within 1.8 s and leaves health at 2. A second later
        // the heart brings it back to 3, and one coin is added to the piece count.
        Do("wait 1.8");
        Assert.Equal(2, Player.GetComponent<Health>().currentHealth); // the damage zone
        Do("wait 1");
        Assert.Equal(3, Player.GetComponent<Health>().currentHealth); // the heart
        Assert.Equal(coins + 1, Preferences.Instance.nbPieces);
        Assert.Contains("ForcedDirection collider", Log);
        Do("wait 8");
        // After the fall kSpeed is 0.9. The message may be found in the log or still be on screen,
        // so either one passes.
        Assert.Equal(0.9f, Local.kSpeed, 3);
        Assert.Contains(Log, l => l.Contains("Speed reduced due to falling") || Mmc.inGameInfoText.text == "Speed reduced due to falling");
        NoErrors();
    }

    [Fact] // 22
    public void Job22_VirtualPowerFromHeartRateAlone()
    {
        // HRActive on with strideType 1 and only an ANT heart strap reading 150: the runner's
        // power is computed from the heart rate alone, and that power must give a speed above 1
        // and some distance.
        Settings(("strideType", 1), ("HRActive", 1));
        Do("ant stick on", "ant hr 150");
        Load("Track100");
        Do("wait 8");
        Assert.True(Niv.depart_donne);
        Assert.Equal("150", TextOf("HRjl"));
        Assert.True(Player.GetComponent<VirtualPowerCalc>().power > 0);
        Assert.True(Sensor.valeurSpeed > 1f);
        Assert.True(Local.distanceParcourue > 5f);
        NoErrors();
    }

    [Fact] // 23
    public void Job23_TrainingIndicatorTargetBandStagesChartsAndFTPPanel()
    {
        Preferences.Instance.entrainementChoisi = 8; // "0,0.7,10,0.85,30,0": 10 s at 0.7 FTP, then 0.85 FTP, then 0
        PlayerPrefs.SetFloat("FTPValue", 200f);
        FootpodRace("Track100", 3.5f);
        // With FTP 200 W the first stage's target is 0.7 × 200 = 140 W. It is shown as its speed
        // in km/h, floored to one decimal by Floor(10 × v) / 10.
        string first = TextOf("consigneText");
        Assert.Equal((Mathf.Floor(10 * Preferences.powerToSpeed(140f)) / 10).ToString(), first);
        // The profile chart: a bar a stage (the last one 5 s wide, so 35 s in all), at its height of 3 FTP, and a
        // join between stages; the drop to 0 turned over.
        var area = Get<RectTransform>("workoutArea");
        // The five children are three stage bars, at indexes 0, 1 and 3, and two joins. chart[4]
        // is the join of the drop to 0.
        Transform[] chart = area.Cast<Transform>().ToArray();
        Assert.Equal(5, chart.Length);
        // Positions are measured from the area's bottom-left corner in world space: x is start /
        // 35 of the width and y is ftp / 3 of the height. For example, the second bar sits 10/35 ≈
        // 0.286 across and 0.85/3 ≈ 0.283 up, with a width of 20/35 ≈ 0.571.
        Vector3 bottomLeft = area.TransformPoint(-area.rect.width / 2, -area.rect.height / 2, 0);
        foreach (var (bar, start, length, ftp) in new[] { (0, 0f, 10f, 0.7f), (1, 10f, 20f, 0.85f), (3, 30f, 5f, 0f) })
        {
            Assert.Equal(0f, Vector3.Distance(bottomLeft + new Vector3(start / 35 * area.rect.width, ftp / 3 * area.rect.height, 0), chart[bar].position), 3);
            Assert.Equal(length / 35, chart[bar].localScale.x, 4);
        }
        Assert.Equal(180f, chart[4].eulerAngles.z, 2);
        // At 10.5 s the second stage is running, with a target of 0.85 × 200 = 170 W for its 20 s,
        // and the power band is no longer white.
        Do("wait 10.5");
        Assert.Equal(((Mathf.Floor(10 * Preferences.powerToSpeed(170f))) / 10) + " km/h for 20s", Mmc.inGameInfoText.text);
        Assert.NotEqual(Color.white, Get<Image>("fondPuissance").color);
        Do("call Interface MainMenuControl afficherFTPPanel");
        Assert.True(Shown("Run1hPanel"));
        // The 15 km/h typed for the one-hour run is saved as FTP through speedToPower, which takes
        // m/s, hence 15 / 3.6 ≈ 4.17. powerToSpeed, by contrast, returns km/h, as the first-stage
        // check shows.
        Do("type Run1hInputField 15", "call Interface MainMenuControl saveRun1h");
        Assert.Equal(Preferences.speedToPower(15f / 3.6f), PlayerPrefs.GetFloat("FTPValue"), 1);
        Assert.False(Shown("Run1hPanel"));
        // At the finish, the final chart on the results: the stages, and a segment a second of the run.
        WaitUntil(() => Local.arrive, 40);
        Do("wait 0.5");
        Assert.True(Shown("finalArea"));
        // The final chart keeps the five profile parts and adds one segment for each second of the
        // run, 25 to 40 for this 100 m race.
        Assert.InRange(Get<RectTransform>("finalArea").childCount, 5 + 25, 5 + 40);
        NoErrors();
    }

    [Fact] // 17: the Bluetooth motion sensor's jump
    public void AMotionSensorJumpMakesTheRunnerJump()
    {
        // A moonrun reading whose first value goes from 0 to 1 makes the runner jump within 0.2 s.
        Settings(("strideType", 4), ("firstJumpDone", 1));
        Do("ble dongle on", "ble device on", "ble speed 3.5", "ble moonrun 0 0 0 0");
        Load("Track100");
        Do("wait 2", "ble moonrun 1 0 0 0", "wait 0.2");
        Assert.True(Player.transform.position.y > 1f);
        NoErrors();
    }

    [Fact] // 19, 31: a ride on the Trail
    public void AnEnemyEndsItsRunAndABikeAnimatesAtItsSpeed()
    {
        Preferences.Instance.ridingMode = true;
        Settings(("strideType", 8));
        Do("ant stick on", "ant fec 0 0");
        Load("Trail100");
        // WaitUntil gives the level 7 s to spawn an enemy carrying moveToStart. Later, Unity's
        // overloaded == makes the destroyed enemy compare equal to null.
        WaitUntil(() => Engine.Scene().Any(g => g.GetComponent<moveToStart>() != null), 7);
        var enemy = Engine.Scene().First(g => g.GetComponent<moveToStart>() != null);
        Do("wait 22"); // before the start, nothing stops it: its run of 100 units at 5 a second ends before its lifetime
        Assert.True(enemy == null);
        // Once the trainer sends a speed, the bike's Animator speed follows MoveOnPath3.speed ×
        // 3.6 / 5, so a speed of 5 gives 3.6, and it is no longer the default 1.
        Do("ant fec 8 200 80", "wait 3");
        Assert.Equal(Mathf.Abs(Player.GetComponent<MoveOnPath3>().speed * 3.6f / 5f), Player.GetComponent<Animator>().speed, 3);
        Assert.NotEqual(1f, Player.GetComponent<Animator>().speed);
        NoErrors();
    }

    [Fact] // 24
    public void Job24_SmartTrainerResistanceFollowsTheSlope()
    {
        Settings(("strideType", 8));
        Do("ant stick on", "ant fec 0 0");
        Load("Trail100");
        Do("wait 1", "ant fec 8 200 80", "wait 3");
        // The simulated fitness-equipment sensor holds the resistance the game last sent to it:
        // 20% on the flat, and more once pente passes 5 and another 1.2 s has gone by.
        var trainer = AntSimulation.FindSensor(AntSimulation.FitnessEquipmentType);
        Assert.True(Niv.depart_donne);
        Assert.Equal(20.0, trainer.ResistancePercent); // flat: the default resistance
        WaitUntil(() => Player.GetComponent<MoveOnPath3>().pente > 5f, 30); // up the hill of the top straight
        Do("wait 1.2");
        Assert.True(trainer.ResistancePercent > 20.0);
        NoErrors();
    }

    [Fact] // 25
    public void Job25_TheWorkoutIsSavedAsAFitFileAtTheFinish()
    {
        Settings(("HRActive", 1));
        // The heart strap reads 140 for the whole race, so every record must carry 140 in field 3.
        Do("ant hr 140");
        FootpodRace("Track100", 3.5f);
        Commands.Paced = true; // the game stamps its records by the wall clock: the race's first seconds at its pace
        // The 2.5 s of wall clock give at least two records. After that the race runs unpaced to
        // the finish.
        Do("wait 2.5");
        Commands.Paced = false;
        Do("wait 40");
        Assert.True(Local.arrive);
        // The finish writes Activity1.fit under persistentDataPath, and FitFile reads it back
        // grouped by global message number.
        var fit = new FitFile(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Activity1.fit")));
        Assert.Single(fit.Of(0));   // file_id
        Assert.Single(fit.Of(18));  // session
        Assert.Equal(1, fit.Of(18).First()[5][0]); // running
        // The race's records, one a second of the wall clock: time on, the distance as the game counts it, the strap's heart rate
        var records = fit.Of(20).ToArray();
        Assert.True(records.Length >= 2);
        // Field 253 is the FIT timestamp and field 5 the distance in centimetres, hence the
        // division by 100. Timestamps must rise strictly, and distances must never fall.
        var times = records.Select(r => BitConverter.ToUInt32(r[253])).ToArray();
        var metres = records.Select(r => BitConverter.ToUInt32(r[5]) / 100f).ToArray();
        Assert.All(times.Zip(times.Skip(1)), t => Assert.True(t.Second > t.First));
        Assert.All(metres.Zip(metres.Skip(1)), m => Assert.True(m.Second >= m.First));
        // The last distance must lie between 0.01 m and the game's own distance in metres (its
        // units / 3), plus the same 0.01 m of slack.
        Assert.InRange(metres.Last(), 0.01f, Local.distanceParcourue / 3 + 0.01f);
        Assert.All(records, r => Assert.Equal(140, r[3][0]));
        NoErrors();
    }

    [Fact] // 26
    public void Job26_WorkoutAndPlayerTotalsUploadedEncryptedToTheBackEnd()
    {
        // The local back end is started first. The account is created over HTTP and logged in from
        // the menu before the race loads.
        StartBackend();
        CreateUserAndLogIn("runner");
        Preferences.Instance.proVersion = true; // as the client's PRO log-in leaves it
        FootpodRace("Track100", 3.5f);
        Do("wait 40");
        // The first row in the workouts file must carry level 1 for Track100, the final time to
        // two decimals, and rank 1.
        var workout = JsonNode.Parse(BackendFile("workouts"))[0]["workout"];
        Assert.Equal(1, (int)workout["id_level"]);
        Assert.Equal(Local.ftempsFinal, (float)workout["time"], 2);
        Assert.Equal(1, (int)workout["rank"]); // solo: only the network racers ahead count
        // The player totals are checked after a further 2 s. Above 90 fits a 100 m race.
        Do("wait 2");
        var user = JsonNode.Parse(BackendFile("users"))[0];
        Assert.True((int)user["total_distance"] > 90);
        Assert.Contains("Player data saved", Log);
        NoErrors();
    }

    [Fact] // 27
    public void Job27_MailAndStravaGetTheFitFileAndTheSpinnerStops()
    {
        StartBackend();
        CreateUserAndLogIn("runner");
        // Automatic mail and upload are switched on before the race, so the finish sends the FIT
        // file both ways. The test then expects the end spinner stopped and both the menu and
        // replay buttons shown.
        Settings(("mailAuto", 1), ("stravaAuto", 1));
        PlayerPrefs.SetString("mailAdress", "runner@example.org");
        FootpodRace("Track100", 3.5f);
        Do("wait 40");
        Assert.Contains(".FIT file sent to runner@example.org", Log);
        Assert.Equal("runner@example.org", (string)JsonNode.Parse(BackendFile("mails"))[0]["to"]);
        Assert.Equal("fit", (string)JsonNode.Parse(BackendFile("strava_uploads"))[0]["data_type"]);
        Assert.True(Mmc.temoinFinJeu.animationStopped);
        Assert.True(Commands.Find("menuButton").activeSelf && Commands.Find("replayButton").activeSelf);
        NoErrors();
    }

    [Fact] // 28
    public void Job28_InRaceControlsViewsLiteModeMuteInterfaceQuit()
    {
        FootpodRace("Track100", 3.5f);
        // Key V sets the follow camera to position 1. The mute call flips the music's mute flag,
        // whatever it was at the start.
        Do("key V");
        Assert.Equal(1, Get<SmoothFollow2D>("Player Camera").posCamera);
        bool muted = Get<AudioSource>("Music Handler").mute;
        Do("call Interface MainMenuControl rendreMuet");
        Assert.NotEqual(muted, Get<AudioSource>("Music Handler").mute);
        // Lite mode removes every object tagged SecondCamera or LiteObject, so
        // FindGameObjectWithTag finds none; leaving lite mode brings the second camera back.
        Do("call Interface MainMenuControl ActivateLiteMode");
        Assert.Null(GameObject.FindGameObjectWithTag("SecondCamera"));
        Assert.Null(GameObject.FindGameObjectWithTag("LiteObject"));
        Do("call Interface MainMenuControl DeactivateLiteMode");
        Assert.NotNull(GameObject.FindGameObjectWithTag("SecondCamera"));
        // Key i hides and shows the in-game UI in turn. Cancel opens the quit panel, and its
        // button leads back to the MenuPrincipal scene.
        Do("key i");
        Assert.False(Mmc.ui.activeSelf);
        Do("key i");
        Assert.True(Mmc.ui.activeSelf);
        Do("key Cancel");
        Assert.True(Shown("quitPanel"));
        Do("call Interface MainMenuControl verifierSiEnregistrerStrava", "wait 0.1"); // the quit button
        Assert.Equal("MenuPrincipal", Engine.ActiveScene);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact] // 29
    public void Job29_InRaceUserCreationAndLogIn()
    {
        StartBackend();
        FootpodRace("Track100");
        // The account is created from inside the race through the panel's fields. The back end
        // stores the pseudo, the game logs in, and then it goes back to MenuPrincipal.
        Do("call Interface MainMenuControl showCreateUserPanel", "wait 1.5",
           "type newUserPseudo runner", "type newUserMail runner@example.org", "type newUserPass secret",
           "call Interface PlayerInGameManager wantToCreatePlayer", "wait 0.5");
        Assert.True(Preferences.Instance.userLoggedIn);
        Assert.Contains("\"pseudo\": \"runner\"", BackendFile("users"));
        Assert.Equal("runner", Preferences.Instance.tordalorUserName);
        Do("wait 0.5");
        Assert.Equal("MenuPrincipal", Engine.ActiveScene); // replays the race for the new user
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void InRaceUserLogInWithTheServerDownSaysSo()
    {
        StartBackend();
        FootpodRace("Track100");
        // Disposing the server and clearing the field leaves the back end unreachable, so the
        // in-race log-in fails, shows the error text and leaves the user logged out.
        server.Dispose();
        server = null;
        Do("type userPseudo runner", "type userPass secret", "call Interface PlayerInGameManager wantToLogIn", "wait 0.5");
        Assert.Equal("Error during Log In", TextOf("inGameInfoText"));
        Assert.False(Preferences.Instance.userLoggedIn);
    }

    [Fact] // 29
    public void Job29_InRaceClientLogInAsksForTheUser()
    {
        StartBackend();
        // A client account is registered on the back end first. The wrong password leaves the
        // client logged out and puts a non-empty message on the info panel.
        Client("ann@example.org", "annsecret");
        FootpodRace("Track100");
        Do("call Interface MainMenuControl showChangeUserPanel", "wait 1",
           "type clientMail ann@example.org", "type clientPass wrong", "call Interface ClientInGameManager wantToLogIn", "wait 0.5");
        Assert.False(Preferences.Instance.windowsClientLoggedIn);
        Assert.True(Shown("inGameInfoPanel"));
        Assert.NotEqual("", TextOf("inGameInfoText"));
        Do("type clientPass annsecret", "call Interface ClientInGameManager wantToLogIn", "wait 0.5");
        Assert.True(Preferences.Instance.windowsClientLoggedIn);
        // After the right password, the preferences file must not hold the password, and the
        // change-user panel gives way to the user log-in panel.
        Assert.DoesNotContain("annsecret", PrefsFile);
        Assert.Equal("Connected with Ann Smith client account", TextOf("connectionText"));
        Assert.False(Shown("changeUserPanel"));
        Assert.True(Shown("logInUserPanel"));
        NoErrors();
    }

    [Fact] // 30, and issue 18: from the lobby, with two other people in the room
    public void Job30_OnlineRaceWithTwoOtherPeopleFromTheLobbyToTheFinish()
    {
        // This prepares an online race: arcade policy, a level already finished, strideType 11 and
        // no training mode. Both log-in flags are then set to true directly rather than through
        // the back end.
        Settings(("ArcadeRunningPolicy", 1), ("ArcadeRunningSettings", 1), ("oneLevelFinished", 1), ("strideType", 11), ("isTrainingModeOn", 0));
        Load("MenuPrincipal");
        Do("wait 0.1");
        Preferences.Instance.windowsClientLoggedIn = Preferences.Instance.userLoggedIn = true;
        // The multiplayer menu creates a room and the play button enters it. The room name,
        // quoted, is then used to add the two remote players to that room.
        Do("call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 0.5", "call Interface MenuControl createNewMultiplayerRoom",
           "call Interface NavigationMenuPrincipal onPlayGame", "wait 0.5");
        string room = "\"" + PhotonNetwork.room.Name + "\"";
        PhotonNetwork.sendRateOnSerialize = 50; // a send tick on every frame: the race's first frame sends the new avatar's state
        Do("photon player " + room + " Tom 2", "photon player " + room + " Lea 5 4", "wait 0.1", "call Interface PUNMenu CallLoadRace", "wait 1");
        // Both remote avatars spawn and both answer the start-offset request, so the start is
        // given within 0.2 s.
        Do("photon spawn Tom", "photon spawn Lea", "photon rpc PUNManager reponseDecalageDepart 4 0.01", "photon rpc PUNManager reponseDecalageDepart 5 0.01", "wait 0.2");
        Assert.True(Niv.depart_donne); // every player answered: no 25 s wait
        // There are six racers in all, with the two remote people in slots 3 and 4.
        Assert.Equal(6, Niv.nbJoueurs);
        Assert.Equal(new[] { "Tom", "Lea" }, new[] { 3, 4 }.Select(i => Niv.TableauJoueur[i].nom));

        // The state messages place each remote avatar at a lane waypoint and give its distance,
        // and the bottom banner ranks the racers from these.
        Do("wait 3.5", "photon state 2001 " + Xyz(Niv.waypoints[3].targets[5].position) + " true 5 0 5 false 62.5 4 0",
           "photon state 3001 " + Xyz(Niv.waypoints[4].targets[1].position) + " true 1 0 1 false 12.5 4 0", "wait 1");
        Assert.InRange(Niv.TableauJoueur[3].distanceParcourue, 62.5f, 78f); // lane 3 at waypoint 5 of 24 (of 300 units), then on at 5 m/s
        string[] banner = Get<InfoJoueursRace>("BandeauBas").lignes.Select(l => l.text).ToArray();
        Assert.Matches(@"^1\. Tom  \+\d+ m$", banner[0]);
        Assert.Contains(banner, l => Regex.IsMatch(l, @"^\d\. Lea  -\d+ m$"));

        // The first remote player's firecracker is instantiated and explodes on view 2002, and the
        // bomb given here lets the local player throw one back. The remote finish at 20.5 s then
        // ranks that player first.
        Preferences.Instance.nbBombes = 1;
        Do("photon rpc PUNManager instanciePetard " + Xyz(Player.transform.position) + " Tom 2002 0,0,0,1", "wait 0.1", "photon rpc 2002 explodeMulti 2003",
           "photon rpc 2001 arriveeJoueur 4 20.5", "wait 5", "key Petard");
        Assert.Equal(1, Niv.TableauJoueur[3].classementFinal);
        // In an online race the results panel appears without the replay button.
        WaitUntil(() => Local.arrive, 40);
        Assert.True(Shown("finJeuPanel") && !Commands.Find("replayButton").activeSelf);
        // The photon sent command writes out what this client sent. One log entry must hold the
        // impact RPC, the firecracker RPC, the local finish on view 1001 and that view's state.
        Do("photon sent");
        Assert.Contains(Log, l => l.Contains("RPC impactPositifPetard(Tom, " + PhotonNetwork.playerName + ") to Others") && l.Contains("RPC instanciePetard(")
            && l.Contains("RPC arriveeJoueur(3, " + Local.ftempsFinal + ") to Others on view 1001") && l.Contains("view 1001 state: "));
        NoErrors();
    }

    /// <summary>
    /// Formats a position as x,y,z in the invariant culture, so the decimals always use a point and
    /// the commas only separate the three values.
    /// </summary>
    static string Xyz(Vector3 v) => FormattableString.Invariant($"{v.x},{v.y},{v.z}");

    [Fact] // 31
    public void Job31_SceneryRunsSignImagesSpinnersAndLifetimes()
    {
        FootpodRace("Track100", 3.5f);
        Do("wait 1");
        // One second into a 100 m race the sign shows 0.1 km to go. The trophy has turned away
        // from identity and keeps the level's scale.
        Assert.Equal("0.1k to go", Get<DotMatrix>("dotMatrixDisplayInScene").GetController().Text);
        Assert.NotNull(Get<Image>("Screen").sprite);
        Assert.NotEqual(Quaternion.identity, Commands.Find("Trophy").transform.rotation);
        Assert.Equal(0.6f, Commands.Find("Trophy").transform.localScale.x); // the level's rescaled size
        Assert.Equal(0.5f, Get<Image>("Logo").color.a);
        Assert.False(Get<MeshRenderer>("WaypointMarker").enabled);
        // The runner is scaled to 1/1.8 ≈ 0.556.
        Assert.Equal(1f / 1.8f, Player.transform.localScale.x, 3);

        NoErrors();
    }

    // ---- rules, branches and error paths ------------------------------------------------------------------------

    [Fact]
    public void EveryRaceSceneTheMenuCanLoadHasItsLevelLanesFinishAndRacers()
    {
        // Each scene the menu can load is opened in turn. Its name is split at its first digit, so
        // Track400 becomes Track and 400, which builds the display name; 21097 and 42195 are named
        // Semi Marathon and Marathon instead. A name without a digit would make Substring(-1)
        // throw.
        foreach (string name in RaceScene.Names)
        {
            Load(name);
            Do("wait 0.04");
            Assert.Equal(name, Engine.ActiveScene);
            string distance = name.Substring(name.IndexOfAny("0123456789".ToCharArray()));
            string type = name.Substring(0, name.Length - distance.Length);
            Assert.Equal(type + " " + (distance == "21097" ? "Semi Marathon" : distance == "42195" ? "Marathon" : distance + "m"), Preferences.numNiveauToNom(Niv.numero));
            // Every level must have six lanes, six finish colliders and six racers. Active hurdles
            // number nbHaies for each lane, but only in Steeple scenes.
            Assert.Equal(6, Niv.waypoints.Length);
            Assert.Equal(6, Engine.Scene().Count(g => g.GetComponent<ArriveeCollider>() != null));
            Assert.Equal(6, Niv.TableauJoueur.Count(p => p != null));
            Assert.Equal(name.StartsWith("Steeple") ? Niv.nbHaies * 6 : 0, Engine.Scene().Count(g => g.activeInHierarchy && g.GetComponent<ContactHaie>() != null)); // a hurdle in each lane; the Track's for a steeple only
        }
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ALateNetworkFinishWithABetterTimeTakesTheRankOfTheOnesBehind()
    {
        // Player numbers start at 1 and index from 0. Player 2 finishes in 30 s, then player 3, a
        // network racer, finishes in 28 s and takes rank 1, pushing player 2 to rank 2. The local
        // racer has not finished, so no results panel is shown.
        FootpodRace("Track100");
        Niv.Cmd_arriveeJoueur(2, 30f, false);
        Niv.Cmd_arriveeJoueur(3, 28f, true);
        Assert.Equal(1, Niv.TableauJoueur[2].classementFinal);
        Assert.Equal(2, Niv.TableauJoueur[1].classementFinal);
        Assert.False(Shown("finJeuPanel"));
    }

    [Fact]
    public void AnAntFootpodWithoutAStickShowsTheNoStickPanelAndNoStart()
    {
        // With strideType 0, the ANT footpod, a footpod reading but no stick, the no-stick panel
        // is shown and the race never starts.
        Settings(("strideType", 0));
        Do("ant footpod 3.5");
        Load("Track100");
        Do("wait 2");
        Assert.True(Shown("noANTUSBPanel"));
        Assert.False(Niv.depart_donne);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABluetoothSensorWithoutTheDongleShowsItsPanel()
    {
        Settings(("strideType", 4));
        // Without a dongle, the Bluetooth panel is still hidden at 4 s and shown by 6 s after
        // loading, and the race does not start.
        Load("Track100");
        Do("wait 4");
        Assert.False(Shown("noBLED112Panel"));
        Do("wait 2");
        Assert.True(Shown("noBLED112Panel"));
        Assert.False(Niv.depart_donne);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void ABluetoothBandWithoutTheAntStrapGivesTheHeartRate()
    {
        // strideType 1 with HRActive off takes the heart rate from the Bluetooth band.
        Settings(("strideType", 1), ("HRActive", 0));
        Do("ble dongle on", "ble device on", "ble hr 140");
        Load("Track100");
        Do("wait 3");
        Assert.True(Niv.depart_donne);
        Assert.Equal("140", TextOf("HRjl"));
        NoErrors();
    }

    [Theory] // 30: the sensor checked in the menu carries on into the online race
    [InlineData(5, "ant power 200 80")]
    [InlineData(0, "ant footpod 3.5")]
    public void TheSensorCheckedForTheOnlineRaceCountsItsDistanceOnce(int type, string reading)
    {
        // The sensor checked in the menu carries into the race. Over 5 s the distance must grow by
        // 5 × speed, within ±0.1 s of running; for example, at 3.5 m/s that is 17.15 to 17.85. A
        // second count of the same readings would double it.
        Settings(("oneLevelFinished", 1), ("strideType", type), ("isTrainingModeOn", 0));
        Load("MenuPrincipal");
        Do("wait 0.1");
        Preferences.Instance.windowsClientLoggedIn = Preferences.Instance.userLoggedIn = true;
        Do("ant stick on", reading, "call Interface NavigationMenuPrincipal onPlayMultiplayerGame", "wait 2", "call Interface MenuControl createNewMultiplayerRoom",
           "call Interface NavigationMenuPrincipal onPlayGame", "wait 0.5", "call Interface PUNMenu CallLoadRace", "wait 1");
        float before = Sensor.valeurdst;
        Do("wait 5");
        Assert.InRange(Sensor.valeurdst - before, 4.9f * Sensor.valeurSpeed, 5.1f * Sensor.valeurSpeed);
        NoErrors();
    }

    [Theory]
    [InlineData(28, 0, 3.88864f)]
    [InlineData(29, 0, 3.8888f)]
    [InlineData(1, 25, 0f)]
    public void ManualSpeedStepsStayBetweenZeroAndTheLimit(int ups, int downs, float expected)
    {
        // The manual speed is reset to 0 and each call steps it by 0.13888. Twenty-eight ups reach
        // 3.88864; a 29th would reach 4.02752, so it stops at the limit of 3.8888. One up followed
        // by 25 downs ends at 0, never below.
        Load("Track100");
        Do("wait 0.1", "call Interface MainMenuControl playWithoutSensorButtonClick");
        Sensor.valeurSpeed = 0;
        for (int i = 0; i < ups; i++) Mmc.increaseSpeedManual();
        for (int i = 0; i < downs; i++) Mmc.dicreaseSpeedManual();
        Assert.Equal(expected, Sensor.valeurSpeed, 4);
    }

    [Fact]
    public void AnEnemyHitsThePlayerWhoWaitsItsRecoveryTime()
    {
        // At 3 m/s the runner meets an enemy within 9 s and drops to 2 health. Over the next
        // second it must either be waiting or cover under 5 units; at 3 m/s and 3 units a metre, a
        // free run would cover 9.
        FootpodRace("Castle100", 3f); // short of the enemies' start at their first run, 6 s in
        Do("wait 9");
        Assert.Contains("Enemy Collide", Log);
        Assert.Equal(2, Player.GetComponent<Health>().currentHealth);
        float x = Player.transform.position.x;
        Do("wait 1");
        Assert.True(Player.GetComponent<MoveOnPath3>().waitingTime > 0 || Player.transform.position.x - x < 5f);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void AnEnemyBlowsUpTheDestructibleCrate()
    {
        // The enemy reaches the destructible crate within 14 s, removes it, and leaves a
        // LevelBlastZone clone in the scene.
        FootpodRace("Castle100");
        Do("wait 14");
        Assert.Null(GameObject.Find("Destructible"));
        Assert.Contains(Engine.Scene(), g => g.name == "LevelBlastZone(Clone)");
        Assert.Empty(Engine.Exceptions);
    }

    [Fact] // a level's item gives no point: the crate's blast meets the AI racers as they pass it
    public void TheDestructibleCratesBlastGivesNoPoint()
    {
        // At 1.5 m/s the local runner falls behind. The crate is exploded by hand at 5 s, and its
        // blast on the passing AI racers must not count as a local firecracker impact.
        FootpodRace("Castle100", 1.5f);
        Do("wait 5", "call Destructible Descructible explode", "wait 1");
        Assert.Equal(0, Local.nbImpactPetard);
        NoErrors();
    }

    [Fact] // the menu's Steeple: the Track with its hurdles
    public void TheSteepleRunsTheTrackWithItsHurdlesAJumpClearsOne()
    {
        // The menu's Steeple selection loads Track400 with the Haies object active and a nonzero
        // hurdle count.
        Settings(("ArcadeRunningPolicy", 1), ("strideType", 0), ("isTrainingModeOn", 0), ("firstJumpDone", 1));
        Load("MenuPrincipal");
        Do("ant stick on", "ant footpod 0", "call Interface NavigationMenuPrincipal selectSteeple", "call Interface NavigationMenuPrincipal onPlayGame", "wait 1");
        Assert.Equal("Track400", Engine.ActiveScene);
        Assert.True(Niv.nbHaies > 0 && Commands.Find("Haies").activeInHierarchy);
        Do("ant footpod 3.5");
        // The first hurdle is hit without a jump. The second is about 40 units on, so the jump is
        // pressed 5 units before it, and the contact count must stay at 1.
        WaitUntil(() => Local.nbContactHaie == 1, 12); // the first hurdle
        float x = Player.transform.position.x;
        WaitUntil(() => Player.transform.position.x > x + 40 - 5, 8); // before the second
        Do("key Jump", "wait 2");
        Assert.Equal(1, Local.nbContactHaie);
        Assert.Empty(Engine.Exceptions);
    }

    [Fact]
    public void NoFirecrackerWithoutBombs()
    {
        // With no bombs, the firecracker key creates no Petard in the scene.
        FootpodRace("Track100", 3.5f);
        Do("wait 1", "key Petard", "wait 0.1");
        Assert.DoesNotContain(Engine.Scene(), g => g.GetComponent<Petard>() != null);
    }

    [Theory]
    [InlineData(0.80f, 0f, 0f, 1f)]     // below 0.85 of the target: blue
    [InlineData(0.90f, 0f, 1f, 0f)]     // green
    [InlineData(1.00f, 0.5f, 0.5f, 0.5f)] // grey
    [InlineData(1.10f, 0.8f, 0.4f, 0f)] // orange
    [InlineData(1.20f, 1f, 0f, 0f)]     // red
    public void TheTrainingBandShowsTheEffortAgainstTheTarget(float ratio, float r, float g, float b)
    {
        // The footpod speed is set to ratio × the current target. powerToSpeed gives km/h, so
        // dividing by 3.6 gives the m/s the footpod command takes, written with a point in any
        // culture.
        FootpodRace("Track100");
        var ti = Get<TrainingIndicator>("TrainingIndicator");
        Do("ant footpod " + (Preferences.powerToSpeed(ti.consigne * ratio) / 3.6f).ToString(System.Globalization.CultureInfo.InvariantCulture), "wait 1");
        var c = Get<Image>("fondPuissance").color;
        // The band's colour is compared channel by channel, with exact values.
        Assert.Equal((r, g, b), (c.r, c.g, c.b));
    }

    [Fact]
    public void TheAutomaticTrainingHasNoStagesAndNoCharts()
    {
        // The automatic training has no profile, so neither the race chart nor the final chart
        // gets any children.
        Preferences.Instance.entrainementChoisi = TrainingSelectorMenuControl.ENTRAINEMENT_AUTOMATIQUE;
        FootpodRace("Track100", 3.5f);
        WaitUntil(() => Local.arrive, 40);
        Do("wait 0.5");
        Assert.Equal(0, Get<RectTransform>("workoutArea").childCount + Get<RectTransform>("finalArea").childCount);
        NoErrors();
    }

    [Fact] // 23: the stages of a session follow one another
    public void EachStageOfTheIntervalSessionLastsItsTime()
    {
        Preferences.Instance.entrainementChoisi = 16; // 30 s at 0.83 FTP and 20 s at 1.95 FTP, twice ten times
        FootpodRace("Track100", 3.5f);
        // Every child of this session's profile chart must have a width above zero.
        Assert.All(Get<RectTransform>("workoutArea").Cast<Transform>(), t => Assert.True(t.localScale.x > 0));
    }

    [Fact] // 23: a restarted session's final chart holds the new run alone
    public void ARestartedWorkoutChartsTheNewRunAlone()
    {
        Preferences.Instance.entrainementChoisi = 8; // "0,0.7,10,0.85,30,0": 5 parts in the chart
        FootpodRace("Track100", 3.5f);
        // The workout is restarted after 20 s, so the final chart holds only the seconds run since
        // then, 1 to 15 segments, beside the five profile parts.
        Do("wait 20", "call TrainingIndicator TrainingIndicator restartWorkout");
        WaitUntil(() => Local.arrive, 20);
        Do("wait 0.5");
        Assert.InRange(Get<RectTransform>("finalArea").childCount, 5 + 1, 5 + 15); // a segment a second since the restart
    }

    [Fact] // 25: the records start anew after resetFit
    public void AResetFitStartsTheBestValuesAnew()
    {
        FootpodRace("Track100", 6f);
        Commands.Paced = true; // records a second of the wall clock
        // The speed drops from 6 to 2 m/s, resetFit clears the best values half a second later,
        // and 2.2 s more are recorded. Any best 5 s kept from before the reset would exceed 2.
        Do("wait 2.2", "ant footpod 2", "wait 0.5", "call " + Player.name + " sauvegarderFIT resetFit", "wait 2.2");
        Commands.Paced = false;
        Assert.InRange(Player.GetComponent<sauvegarderFIT>().best5s, 0.4f, 2f); // 2 m/s for at most 4 of the 5 s
    }

    [Fact] // 25: a ride without a sensor, its speed turned into watts as it goes
    public void ARideWithoutASensorWritesItsWattsInTheFitFile()
    {
        Preferences.Instance.ridingMode = true;
        // In riding mode strideType 11 rides without a sensor at a constant speed, so every record
        // carries the same power in field 7.
        Settings(("strideType", 11));
        Load("Track100");
        Commands.Paced = true;
        Do("wait 2.5");
        Commands.Paced = false;
        WaitUntil(() => Local.arrive, 40);
        Do("wait 0.5");
        var records = new FitFile(File.ReadAllBytes(Path.Combine(Application.persistentDataPath, "Activity1.fit"))).Of(20).ToArray();
        Assert.NotEmpty(records);
        Assert.All(records, r => Assert.Equal(177, BitConverter.ToUInt16(r[7]))); // 10 km/h at 70 kg
        NoErrors();
    }

    [Fact]
    public void TheFtmsBikeGetsTheResistanceOfTheSlope()
    {
        // strideType 9 is the Bluetooth FTMS bike. sim_getResistanceTrainer reads the resistance
        // last sent: 20 on the flat and above 20 on the hill.
        Settings(("strideType", 9));
        Do("ble dongle on", "ble device on", "ble speed 3.5");
        Load("Trail100");
        Do("wait 2");
        Assert.Equal(20, sim_getResistanceTrainer());
        WaitUntil(() => Player.GetComponent<MoveOnPath3>().pente > 5f, 30);
        Do("wait 1.2");
        Assert.True(sim_getResistanceTrainer() > 20);
        Assert.Empty(Engine.Exceptions);
    }

    [Theory] // issue 3
    [InlineData(true, 3f, "3k to go")]
    public void TheDotMatrixSignSaysTheDistanceToGo(bool riding, float distanceToGo, string text)
    {
        // The sign is built on its own, outside any level, from a SpriteRenderer frame, a
        // DotMatrix display and a distance to go. After 0.1 s of engine time, 3 in riding mode
        // reads "3k to go".
        Preferences.Instance.ridingMode = riding;
        var sign = new GameObject("Sign", typeof(SpriteRenderer)).AddComponent<DotMatrixDisplayClignotant>();
        sign.cadreImage = sign.GetComponent<SpriteRenderer>();
        sign.dotMatrixDisplayInScene = new GameObject("Display").AddComponent<DotMatrix>();
        sign.indicateurDistance = true;
        sign.distanceToGo = distanceToGo;
        Engine.Run(0.1f);
        Assert.Equal(text, sign.dotMatrixDisplayInScene.GetController().Text);
    }

    [Theory] // issue 3
    [InlineData(true, true, true, 1f, true)]
    [InlineData(true, false, true, 1f, false)]
    [InlineData(false, false, false, 61f, true)]
    public void TheEndSpinnerStopsWhenAllIsSentOrAfterAMinute(bool mail, bool strava, bool google, float seconds, bool stopped)
    {
        // With automatic upload on, the spinner stops once mail, upload and save are all flagged,
        // and otherwise only after a minute. Case two lacks the upload and is still spinning at 1
        // s; case three has nothing sent and stops by 61 s. The menu button shows only once it
        // stops, and its iTween stays enabled until then.
        Settings(("stravaAuto", 1));
        FootpodRace("Track100");
        var spinner = Mmc.temoinFinJeu;
        spinner.mailSend = mail; spinner.stravaUpload = strava; spinner.googleSaved = google;
        spinner.topDepartAffichage();
        Engine.Run(seconds);
        Assert.Equal(stopped, spinner.animationStopped);
        Assert.Equal(stopped, Commands.Find("menuButton").activeSelf);
        Assert.Equal(!stopped, spinner.GetComponents<iTween>().Any(t => t.enabled));
    }

    // ---- helpers -------------------------------------------------------------------------------------------------

    /// <summary>A user account on the back end, logged in from the menu (PlayerManager).</summary>
    void CreateUserAndLogIn(string pseudo)
    {
        // Registers the account directly on the back end by POSTing a JSON form to /api/users at
        // the GAME_BACKEND address, with a set Host header. It then logs in through the menu's
        // PlayerManager fields with the same password.
        var form = new JsonObject { ["pseudo"] = pseudo, ["mail"] = pseudo + "@example.org", ["pass"] = "secret" };
        using (var http = new System.Net.Http.HttpClient())
        {
            var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, Environment.GetEnvironmentVariable("GAME_BACKEND") + "/api/users")
            { Content = new System.Net.Http.StringContent(form.ToJsonString(), System.Text.Encoding.UTF8, "application/json") };
            request.Headers.Host = "api.example";
            // HttpClient.Send blocks until the reply, so the account exists before the log-in
            // commands run.
            Assert.True(http.Send(request).IsSuccessStatusCode);
        }
        Do("type userPseudo " + pseudo, "type userPass secret", "call Interface PlayerManager wantToLogIn", "wait 0.5");
        Assert.True(Preferences.Instance.userLoggedIn);
    }
}
