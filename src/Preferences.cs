/*
 * Holds game-wide settings and progress in one lazily created instance, with static helpers that
 * read it. The constructor seeds defaults and reads two flags from PlayerPrefs. Other code then
 * sets the level, character, unlock and subscription fields, and the helpers derive results from
 * them: access checks (PROOk, multiplayerOk, levelUnlocked, joueurUnlocked), level-number lookups
 * to leaderboard ids and display names, and a chain that turns a finish time into a power and then
 * a level from 1 to 23. That chain runs P_equivalente through the environment, character and
 * endurance coefficients, speedToPower and coefDistance, then niveauJoueurEquivalent back through
 * powerToSpeed. levelType and levelDistance must hold the exact strings the switches expect, since
 * unmatched values fall back to neutral coefficients.
 */
using System;
using UnityEngine;

public class Preferences
{
	public int niveauChoisi;
	/// <summary>
	/// Character id that P_equivalente passes to joeurToCoef; the constructor starts it at 0.
	/// </summary>
	public int joueurChoisi;
	public bool googleConnected;
	public const float VERSION = 6.1f;
	/// <summary>
	/// The DateTime tick count of the Unix epoch, so DateTime.Ticks minus this value gives ticks
	/// since that epoch.
	/// </summary>
	public const long DT1970 = 621355968000000000L;

	/// <summary>
	/// Leaderboard identifiers returned by numNiveauToLeaderboardId, eight per environment, in the
	/// same distance order as the level numbers 1 to 40.
	/// </summary>
	public const string LEADERBOARD_TRACK100 = "LEADERBOARD_TRACK100_ID";
	public const string LEADERBOARD_TRACK400 = "LEADERBOARD_TRACK400_ID";
	public const string LEADERBOARD_TRACK1000 = "LEADERBOARD_TRACK1000_ID";
	public const string LEADERBOARD_TRACK2000 = "LEADERBOARD_TRACK2000_ID";
	public const string LEADERBOARD_TRACK5000 = "LEADERBOARD_TRACK5000_ID";
	public const string LEADERBOARD_TRACK10000 = "LEADERBOARD_TRACK10000_ID";
	public const string LEADERBOARD_TRACK21097 = "LEADERBOARD_TRACK21097_ID";
	public const string LEADERBOARD_TRACK42195 = "LEADERBOARD_TRACK42195_ID";

	public const string LEADERBOARD_STEEPLE100 = "LEADERBOARD_STEEPLE100_ID";
	public const string LEADERBOARD_STEEPLE400 = "LEADERBOARD_STEEPLE400_ID";
	public const string LEADERBOARD_STEEPLE1000 = "LEADERBOARD_STEEPLE1000_ID";
	public const string LEADERBOARD_STEEPLE2000 = "LEADERBOARD_STEEPLE2000_ID";
	public const string LEADERBOARD_STEEPLE5000 = "LEADERBOARD_STEEPLE5000_ID";
	public const string LEADERBOARD_STEEPLE10000 = "LEADERBOARD_STEEPLE10000_ID";
	public const string LEADERBOARD_STEEPLE21097 = "LEADERBOARD_STEEPLE21097_ID";
	public const string LEADERBOARD_STEEPLE42195 = "LEADERBOARD_STEEPLE42195_ID";

	public const string LEADERBOARD_TRAIL100 = "LEADERBOARD_TRAIL100_ID";
	public const string LEADERBOARD_TRAIL400 = "LEADERBOARD_TRAIL400_ID";
	public const string LEADERBOARD_TRAIL1000 = "LEADERBOARD_TRAIL1000_ID";
	public const string LEADERBOARD_TRAIL2000 = "LEADERBOARD_TRAIL2000_ID";
	public const string LEADERBOARD_TRAIL5000 = "LEADERBOARD_TRAIL5000_ID";
	public const string LEADERBOARD_TRAIL10000 = "LEADERBOARD_TRAIL10000_ID";
	public const string LEADERBOARD_TRAIL21097 = "LEADERBOARD_TRAIL21097_ID";
	public const string LEADERBOARD_TRAIL42195 = "LEADERBOARD_TRAIL42195_ID";

	public const string LEADERBOARD_CASTLE100 = "LEADERBOARD_CASTLE100_ID";
	public const string LEADERBOARD_CASTLE400 = "LEADERBOARD_CASTLE400_ID";
	public const string LEADERBOARD_CASTLE1000 = "LEADERBOARD_CASTLE1000_ID";
	public const string LEADERBOARD_CASTLE2000 = "LEADERBOARD_CASTLE2000_ID";
	public const string LEADERBOARD_CASTLE5000 = "LEADERBOARD_CASTLE5000_ID";
	public const string LEADERBOARD_CASTLE10000 = "LEADERBOARD_CASTLE10000_ID";
	public const string LEADERBOARD_CASTLE21097 = "LEADERBOARD_CASTLE21097_ID";
	public const string LEADERBOARD_CASTLE42195 = "LEADERBOARD_CASTLE42195_ID";

	public const string LEADERBOARD_SPACE100 = "LEADERBOARD_SPACE100_ID";
	public const string LEADERBOARD_SPACE400 = "LEADERBOARD_SPACE400_ID";
	public const string LEADERBOARD_SPACE1000 = "LEADERBOARD_SPACE1000_ID";
	public const string LEADERBOARD_SPACE2000 = "LEADERBOARD_SPACE2000_ID";
	public const string LEADERBOARD_SPACE5000 = "LEADERBOARD_SPACE5000_ID";
	public const string LEADERBOARD_SPACE10000 = "LEADERBOARD_SPACE10000_ID";
	public const string LEADERBOARD_SPACE21097 = "LEADERBOARD_SPACE21097_ID";
	public const string LEADERBOARD_SPACE42195 = "LEADERBOARD_SPACE42195_ID";

	public const string LEADERBOARD_TOTALPOINTS = "LEADERBOARD_TOTALPOINTS_ID";
	public const string LEADERBOARD_FITNESSLEVEL = "LEADERBOARD_FITNESSLEVEL_ID";

	public const string LEADERBOARD_MOONRUN400 = "LEADERBOARD_MOONRUN400_ID";

	public const string ACHIEVMENT_1K = "ACHIEVEMENT_1K_ID";
	public const string ACHIEVMENT_5K = "ACHIEVEMENT_5K_ID";
	public const string ACHIEVMENT_10K = "ACHIEVEMENT_10K_ID";
	public const string ACHIEVMENT_20K = "ACHIEVEMENT_20K_ID";
	public const string ACHIEVMENT_42K = "ACHIEVEMENT_42K_ID";
	public const string ACHIEVMENT_MARATHON = "ACHIEVEMENT_MARATHON_ID";

	public const string ACHIEVMENT_1KTRAIL = "ACHIEVEMENT_1KTRAIL_ID";
	public const string ACHIEVMENT_1KTRACK = "ACHIEVEMENT_1KTRACK_ID";
	public const string ACHIEVMENT_SHORTCUT = "ACHIEVEMENT_SHORTCUT_ID";
	public const string ACHIEVMENT_MOONRUN_JUMP = "ACHIEVEMENT_MOONRUN_JUMP_ID";

	public const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";

	/// <summary>
	/// Per-distance divisors that coefDistance returns for the 400 to 42195 levels. P_equivalente
	/// divides its power by them, so shorter races, which have larger divisors, get their power
	/// scaled down more.
	/// </summary>
	public const float TRAINING_INDICATOR_100 = 2.71f;
	public const float TRAINING_INDICATOR_400 = 1.66f;
	public const float TRAINING_INDICATOR_1000 = 1.44f;
	public const float TRAINING_INDICATOR_2000 = 1.25f;
	public const float TRAINING_INDICATOR_5000 = 1.08f;
	public const float TRAINING_INDICATOR_10000 = 1.0f;
	public const float TRAINING_INDICATOR_21 = 0.94f;
	public const float TRAINING_INDICATOR_42 = 0.81f;

	public const string API_ADDRESS = "https://runner-service.example/api";

	public bool billingInitCompleted = false;

	public const string SKU_PACK50 = "bomb_pack_50";

	public const string SKU_JASON = "bull_jason";

	public const string SKU_FULL_VERSION = "full_version";

	public const string SKU_MULTI_ABO = "multiplayer_month_abo";

	public const string SKU_6M_MULTI = "multiplayer_6months_pass";

	public const string SKU_1Y_MULTI = "multiplayer_year_pass";

	public const string SKU_PRO2_SUB = "pro_2_subscription";

	public const string SKU_PRO5_SUB = "pro_5_subscription";

	public const string SKU_PRO10_SUB = "pro_10_subscription";

	public const string SKU_PRO2_PASS = "pro_3months_pass_2";

	public const string SKU_PRO5_PASS = "pro_3months_pass_5";

	public const string SKU_PRO10_PASS = "pro_3months_pass_10";

	public const string PACKAGE_ANTRADIO = "com.dsi.ant.service.socket";

	public const string PACKAGE_ANTPLUGIN_SERVICE = "com.dsi.ant.plugins.antplus";

	public const string PACKAGE_ANTUSB = "com.dsi.ant.usbservice";

	public const string PACKAGE_FLIC = "io.flic.app";

	public const string PACKAGE_PLAY_GAMES = "com.google.android.play.games";

	public const string SAVED_GAME = "ArcadeRunningSavedGame";

	public const int BOMB_PACK_PRICE = 200;

	public const int TEN_DAYS_MULTI_PRICE = 100;

	public const int BOMB_PRICE = 20;

	public string playerName;

	/// <summary>
	/// levelType and levelDistance are matched as exact strings by coefEnvironement, coefDistance
	/// and shouldRescaleLevelCamera, which joins them, e.g. "Castle" + "400". levelDistance is also
	/// parsed as a number by P_equivalente, so it must stay numeric.
	/// </summary>
	public string levelType;

	public string levelDistance;

	public byte[] image1;

	public byte[] image2;

	public byte[] image3;

	public int nbBombes;

	public int nbPieces;

	public string niveauSelectionne;

	public bool savedGameLoading;

	public bool savedGameLoaded;

	/// <summary>
	/// validiteMultiplayer and validitePRO are expiry times in milliseconds on the DateTime tick
	/// scale (Ticks / 10000, local time), checked by multiplayerOk and PROOk; the constructor's 0
	/// counts as already expired.
	/// </summary>
	public long validiteMultiplayer;

	public long timePlayed;

	public long validitePRO;

	public double dstParcourue;

	public double cyclingDistance;

	public bool horseUnlocked;

	public bool bullUnlocked;

	public bool frogUnlocked;

	public bool pigUnlocked;

	public bool licencePurchased;

	/// <summary>
	/// Selects the riding label set in numNiveauToNom and lets sensor type 11 count in
	/// estAvecPuissance; loaded from the PlayerPrefs key "playingMode" at construction.
	/// </summary>
	public bool ridingMode;

	public int nbCharacters;

	public bool firstJumpDone;

	public bool redemarrer;

	public int entrainementChoisi;

	/// <summary>
	/// When true, multiplayerOk passes whatever validiteMultiplayer holds.
	/// </summary>
	public bool abonnementMultiplayerEnCours;

	public const int SENSOR_CHECKED = 2;

	public int multiplayerSensorStatus;

	public bool sensorChecked;

	public int tordalorUserId;

	public int tordalorClientId;

	public int tordalorLevelId;

	public bool proVersion;

	public bool windowsClientLoggedIn;

	public bool userLoggedIn;

	public string tordalorUserToken;

	public string tordalorClientToken;

	public string tordalorUserName;

	public string tordalorClientName;

	public string tordalorClientCompany;

	public bool isSteeple;

	public int nbPiecesOld;

	public int nbBombesOld;

	public double dstParcourueOld;

	public long timePlayedOld;

	public bool horseUnlockedOld;

	public bool frogUnlockedOld;

	public bool pigUnlockedOld;

	public bool playerUpdatedAndroid;

	public int nbUserCreatedAndroid;

	public bool versionUpToDate;

	public Color CouleurBleu = new Color(0.089324616f, 0.35947713f, 0.47930282f);

	public Color CouleurBleuClair = new Color(0.16015625f, 0.625f, 0.859375f);

	public Color CouleurGris = new Color(0.596f, 0.596f, 0.596f);

	public Color CouleurGrisLocked = new Color(0.82f, 0.82f, 0.82f);

	/// <summary>
	/// Runs once, on first access to Instance. The level defaults "Track" and "100" match level 1
	/// with a neutral environment coefficient, and the 0 expiry values leave PRO and multiplayer
	/// off unless proVersion is set.
	/// </summary>
	private Preferences()
	{
		niveauChoisi = 0;
		joueurChoisi = 0;
		googleConnected = false;
		nbBombes = 0;
		nbPieces = 0;
		savedGameLoading = false;
		savedGameLoaded = false;
		validiteMultiplayer = 0L;
		validitePRO = 0L;
		horseUnlocked = false;
		bullUnlocked = false;
		frogUnlocked = false;
		pigUnlocked = false;
		dstParcourue = 0.0;
		cyclingDistance = 0.0;
		timePlayed = 0L;
		levelType = "Track";
		levelDistance = "100";
		licencePurchased = false;
		abonnementMultiplayerEnCours = false;
		// These two fields come from PlayerPrefs only here, so a later change to those keys is not
		// seen until the field itself is set.
		ridingMode = (PlayerPrefs.GetInt("playingMode", 0) == 1);
		// Matches the seven character ids 0 to 6 used by numJoueurToNom and joueurUnlocked.
		nbCharacters = 7;
		firstJumpDone = (PlayerPrefs.GetInt("firstJumpDone", 0) == 1);
		entrainementChoisi = 0;
		tordalorUserId = 0;
		tordalorClientId = 0;
		tordalorLevelId = 0;
		tordalorUserToken = null;
		tordalorClientToken = null;
		proVersion = false;
		windowsClientLoggedIn = false;
		versionUpToDate = true;
		userLoggedIn = false;
		tordalorClientCompany = "";
		isSteeple = false;
	}

	public static bool estSurAndroidTV() => false;

	/// <summary>
	/// Drops the first seven characters; a string shorter than seven throws
	/// ArgumentOutOfRangeException, and null throws NullReferenceException.
	/// </summary>
	public static string getSmallToken(string s) => s.Substring(7);

	/// <summary>
	/// A log-in's Authorization header: the account name and its password, or the token kept for
	/// the automatic log-in, as HTTP Basic credentials, so that no password goes in a URL.
	/// </summary>
	public static string basicAuthorization(string name, string pass) => "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(name + ":" + pass));

	/// <summary>
	/// True for sensor types 5, 6, 8 and 9, and for 11 only while ridingMode is on.
	/// </summary>
	public static bool estAvecPuissance(int type)
	{
		return type == 5 || type == 6 || type == 8 || type == 9 || (type == 11 && Instance.ridingMode);
	}

	/// <summary>
	/// Uses the stored "strideType", defaulting to 7, for which the overload returns true.
	/// </summary>
	public static bool sensorUtiliseBle()
	{
		return sensorUtiliseBle(PlayerPrefs.GetInt("strideType", 7));
	}

	/// <summary>
	/// True for types 1, 2, 3, 4, 6, 7, 9 and 10; types 6 and 9 pass both this test and
	/// estAvecPuissance.
	/// </summary>
	public static bool sensorUtiliseBle(int type)
	{
		return type == 1 || type == 2 || type == 3 || type == 4 || type == 6 || type == 7 || type == 10 || type == 9;
	}

	/// <summary>
	/// Linear map from power to speed for a fixed weight of 70: (0.01141 * P + 0.435) * 1000 / 245.
	/// The result is on the scale speedToPower reaches after multiplying its input by 3.6, so the
	/// two invert each other across that step. Example: 160, the FTPDefaultValue, gives 2.2606 *
	/// 1000 / 245 ≈ 9.23.
	/// </summary>
	public static float powerToSpeed(float valeurPuissance)
	{
		float weight = 70f;
		float speed = (0.01141f * valeurPuissance + 0.435f) * 1000.0f / (3.5f * weight);
		return speed;
	}

	public static float speedToPower(float valeurSpeed)
	{
		float weight = 70f;
		// Inverts powerToSpeed after scaling the input by 3.6; a scaled value of 1.7 or less gives
		// 0. Example: 2.5 scales to 9.0, then 9.0 * 0.245 = 2.205, minus 0.435 = 1.77, divided by
		// 0.01141 ≈ 155.1.
		float power = (valeurSpeed * 3.6f > 1.7f) ? ((valeurSpeed * 3.6f * 3.5f / 1000.0f * weight - 0.435f) / 0.01141f) : 0;
		return power;
	}

	/// <summary>
	/// Players 1 to 4 read their name from "PlayerNName", falling back to "Create Player" when none
	/// is stored; any other number, including 0, gets that fallback directly.
	/// </summary>
	public static string selectedPlayerToNom(int selectedPlayer)
	{
		switch (selectedPlayer)
		{
			case 1:
				return PlayerPrefs.GetString("Player1Name", "Create Player");
			case 2:
				return PlayerPrefs.GetString("Player2Name", "Create Player");
			case 3:
				return PlayerPrefs.GetString("Player3Name", "Create Player");
			case 4:
				return PlayerPrefs.GetString("Player4Name", "Create Player");
			default:
				return "Create Player";
		}
	}

	/// <summary>
	/// PRO holds when proVersion is set or validitePRO is not yet past the current time in
	/// milliseconds; with validitePRO at 0, only proVersion can grant it.
	/// </summary>
	public static bool PROOk()
	{
		return Instance.proVersion || Instance.validitePRO >= DateTime.Now.Ticks / 10000;
	}

	/// <summary>
	/// Fails only when there is no running subscription and validiteMultiplayer has passed; even
	/// then, proVersion still lets it through.
	/// </summary>
	public static bool multiplayerOk()
	{
		if (!Instance.abonnementMultiplayerEnCours && Instance.validiteMultiplayer < DateTime.Now.Ticks / 10000)
		{
			return Instance.proVersion;
		}
		return true;
	}

	/// <summary>
	/// Coefficient that P_equivalente divides speed by. Ids 7 to 13 repeat the values of 0 to 6 in
	/// order, and unknown ids give 1. Example: id 1 or 8 gives 1.15, so the same time yields a
	/// lower speed and power.
	/// </summary>
	public static float joeurToCoef(int joueur)
	{
		switch (joueur)
		{
		case 0:
			return 1f;
		case 1:
			return 1.15f;
		case 2:
			return 1.01f;
		case 3:
			return 1.04f;
		case 4:
			return 0.98f;
		case 5:
			return 0.9f;
		case 6:
			return 1.07f;
		case 7:
			return 1f;
		case 8:
			return 1.15f;
		case 9:
			return 1.01f;
		case 10:
			return 1.04f;
		case 11:
			return 0.98f;
		case 12:
			return 0.9f;
		case 13:
			return 1.07f;
		default:
			return 1f;
		}
	}

	/// <summary>
	/// Environment factor chosen from levelType and multiplied into speed by P_equivalente; "Track"
	/// and any unmatched type give 1.
	/// </summary>
	public static float coefEnvironement()
	{
		switch (Instance.levelType)
		{
		case "Steeple":
			return 1.02f;
		case "Castle":
			return 1.06f;
		case "Space":
			return 1.07f;
		case "Trail":
			return 1.02f;
		default:
			return 1f;
		}
	}

	/// <summary>
	/// Endurance divisor by distance: above 20000 gives 0.8, above 3000 gives 0.9, otherwise 1.
	/// Example: 42195 gives 0.8 and 5000 gives 0.9, raising the computed speed by 25% and about
	/// 11%.
	/// </summary>
	public static float coefDistanceEndurance(float distance)
	{
		if (distance > 20000f)
		{
			return 0.8f;
		}
		if (distance > 3000f)
		{
			return 0.9f;
		}
		return 1f;
	}

	/// <summary>
	/// Power divisor chosen from levelDistance. "100" returns 2.5, the other distances return the
	/// matching TRAINING_INDICATOR constant, and unmatched strings give 1.
	/// </summary>
	public static float coefDistance()
	{
		switch (Instance.levelDistance)
		{
		case "100":
			return 2.5f;
		case "400":
			return TRAINING_INDICATOR_400;
		case "1000":
			return TRAINING_INDICATOR_1000;
		case "2000":
			return TRAINING_INDICATOR_2000;
		case "5000":
			return TRAINING_INDICATOR_5000;
		case "10000":
			return TRAINING_INDICATOR_10000;
		case "21097":
			return TRAINING_INDICATOR_21;
		case "42195":
			return TRAINING_INDICATOR_42;
		default:
			return 1f;
		}
	}

	/// <summary>
	/// Fixed reordering of slots 0 to 5 to positions 2, 3, 4, 1, 5, 0; any other number also gives
	/// 0, the same as slot 5.
	/// </summary>
	public static int num2MultiplayerPosition(int num)
	{
		switch (num)
		{
		case 0:
			return 2;
		case 1:
			return 3;
		case 2:
			return 4;
		case 3:
			return 1;
		case 4:
			return 5;
		case 5:
			return 0;
		default:
			return 0;
		}
	}

	/// <summary>
	/// Turns a finish time into an equivalent power: speed = coefEnvironement * distance / temps,
	/// divided by the character and endurance coefficients, passed through speedToPower, then
	/// divided by coefDistance. Example: Track 100 in 20 with character 0 gives speed 5, power ≈
	/// 348.4, and 348.4 / 2.5 ≈ 139.4. float.Parse throws if levelDistance is not a number.
	/// </summary>
	public static float P_equivalente(float temps)
	{
		float distance = float.Parse(Instance.levelDistance);
		return speedToPower(coefEnvironement() * distance / temps / joeurToCoef(Instance.joueurChoisi) / coefDistanceEndurance(distance)) / coefDistance();
	}

	/// <summary>
	/// Maps the equivalent power back through powerToSpeed, then rounds and clamps the result to 1
	/// to 23. Example: 139.4 gives (1.590 + 0.435) * 1000 / 245 ≈ 8.27, so level 8. A zero time
	/// gives infinity and so 23.
	/// </summary>
	public static int niveauJoueurEquivalent(float temps)
	{
		float value = powerToSpeed(P_equivalente(temps));
		return Mathf.RoundToInt(Mathf.Min(Mathf.Max(1f, value), 23f));
	}

	/// <summary>
	/// Creates the single instance on first read; every static helper here that reads state goes
	/// through it.
	/// </summary>
	public static Preferences Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Preferences();
			}
			return _instance;
		}
	}

	/// <summary>
	/// Default power value; through powerToSpeed it gives about 9.23. It is static, not const, so
	/// it can be reassigned at run time.
	/// </summary>
	public static float FTPDefaultValue = 160f;

	private static Preferences _instance = null;

	/// <summary>
	/// Level numbers run 1 to 40 in blocks of eight. (num - 1) / 8 picks the environment (Track,
	/// Steeple, Trail, Castle, Space) and (num - 1) % 8 picks the distance (100 up to 42195).
	/// Example: 27 gives block 3, index 2, which is Castle 1000. Numbers outside 1 to 40 give an
	/// empty string.
	/// </summary>
	public static string numNiveauToLeaderboardId(int num)
	{
		switch (num)
		{
		case 1:
			return LEADERBOARD_TRACK100;
		case 2:
			return LEADERBOARD_TRACK400;
		case 3:
			return LEADERBOARD_TRACK1000;
		case 4:
			return LEADERBOARD_TRACK2000;
		case 5:
			return LEADERBOARD_TRACK5000;
		case 6:
			return LEADERBOARD_TRACK10000;
		case 7:
			return LEADERBOARD_TRACK21097;
		case 8:
			return LEADERBOARD_TRACK42195;
		case 9:
			return LEADERBOARD_STEEPLE100;
		case 10:
			return LEADERBOARD_STEEPLE400;
		case 11:
			return LEADERBOARD_STEEPLE1000;
		case 12:
			return LEADERBOARD_STEEPLE2000;
		case 13:
			return LEADERBOARD_STEEPLE5000;
		case 14:
			return LEADERBOARD_STEEPLE10000;
		case 15:
			return LEADERBOARD_STEEPLE21097;
		case 16:
			return LEADERBOARD_STEEPLE42195;
		case 17:
			return LEADERBOARD_TRAIL100;
		case 18:
			return LEADERBOARD_TRAIL400;
		case 19:
			return LEADERBOARD_TRAIL1000;
		case 20:
			return LEADERBOARD_TRAIL2000;
		case 21:
			return LEADERBOARD_TRAIL5000;
		case 22:
			return LEADERBOARD_TRAIL10000;
		case 23:
			return LEADERBOARD_TRAIL21097;
		case 24:
			return LEADERBOARD_TRAIL42195;
		case 25:
			return LEADERBOARD_CASTLE100;
		case 26:
			return LEADERBOARD_CASTLE400;
		case 27:
			return LEADERBOARD_CASTLE1000;
		case 28:
			return LEADERBOARD_CASTLE2000;
		case 29:
			return LEADERBOARD_CASTLE5000;
		case 30:
			return LEADERBOARD_CASTLE10000;
		case 31:
			return LEADERBOARD_CASTLE21097;
		case 32:
			return LEADERBOARD_CASTLE42195;
		case 33:
			return LEADERBOARD_SPACE100;
		case 34:
			return LEADERBOARD_SPACE400;
		case 35:
			return LEADERBOARD_SPACE1000;
		case 36:
			return LEADERBOARD_SPACE2000;
		case 37:
			return LEADERBOARD_SPACE5000;
		case 38:
			return LEADERBOARD_SPACE10000;
		case 39:
			return LEADERBOARD_SPACE21097;
		case 40:
			return LEADERBOARD_SPACE42195;
		default:
			return "";
		}
	}

	/// <summary>
	/// Uses the same numbering as numNiveauToLeaderboardId; ridingMode picks between two label
	/// sets, and numbers outside 1 to 40 give an empty string in both.
	/// </summary>
	public static string numNiveauToNom(int num)
	{
		if (!Instance.ridingMode)
		{
			switch (num)
			{
			case 1:
				return "Track 100m";
			case 2:
				return "Track 400m";
			case 3:
				return "Track 1000m";
			case 4:
				return "Track 2000m";
			case 5:
				return "Track 5000m";
			case 6:
				return "Track 10000m";
			case 7:
				return "Track Semi Marathon";
			case 8:
				return "Track Marathon";
			case 9:
				return "Steeple 100m";
			case 10:
				return "Steeple 400m";
			case 11:
				return "Steeple 1000m";
			case 12:
				return "Steeple 2000m";
			case 13:
				return "Steeple 5000m";
			case 14:
				return "Steeple 10000m";
			case 15:
				return "Steeple Semi Marathon";
			case 16:
				return "Steeple Marathon";
			case 17:
				return "Trail 100m";
			case 18:
				return "Trail 400m";
			case 19:
				return "Trail 1000m";
			case 20:
				return "Trail 2000m";
			case 21:
				return "Trail 5000m";
			case 22:
				return "Trail 10000m";
			case 23:
				return "Trail Semi Marathon";
			case 24:
				return "Trail Marathon";
			case 25:
				return "Castle 100m";
			case 26:
				return "Castle 400m";
			case 27:
				return "Castle 1000m";
			case 28:
				return "Castle 2000m";
			case 29:
				return "Castle 5000m";
			case 30:
				return "Castle 10000m";
			case 31:
				return "Castle Semi Marathon";
			case 32:
				return "Castle Marathon";
			case 33:
				return "Space 100m";
			case 34:
				return "Space 400m";
			case 35:
				return "Space 1000m";
			case 36:
				return "Space 2000m";
			case 37:
				return "Space 5000m";
			case 38:
				return "Space 10000m";
			case 39:
				return "Space Semi Marathon";
			case 40:
				return "Space Marathon";
			default:
				return "";
			}
		}
		// Riding labels show each running distance times 2.5, rounded: 100 becomes 250m, 21097
		// becomes 53k and 42195 becomes 106k.
		switch (num)
		{
		case 1:
			return "Track 250m";
		case 2:
			return "Track 1000m";
		case 3:
			return "Track 2500m";
		case 4:
			return "Track 5k";
		case 5:
			return "Track 12.5k";
		case 6:
			return "Track 25k";
		case 7:
			return "Track 53k";
		case 8:
			return "Track 106k";
		case 9:
			return "Steeple 250m";
		case 10:
			return "Steeple 1000m";
		case 11:
			return "Steeple 2500m";
		case 12:
			return "Steeple 5k";
		case 13:
			return "Steeple 12.5k";
		case 14:
			return "Steeple 25k";
		case 15:
			return "Steeple 53k";
		case 16:
			return "Steeple 106k";
		case 17:
			return "Trail 250m";
		case 18:
			return "Trail 1km";
		case 19:
			return "Trail 2500m";
		case 20:
			return "Trail 5k";
		case 21:
			return "Trail 12.5k";
		case 22:
			return "Trail 25k";
		case 23:
			return "Trail 53k";
		case 24:
			return "Trail 106k";
		case 25:
			return "Castle 250m";
		case 26:
			return "Castle 1000m";
		case 27:
			return "Castle 2500m";
		case 28:
			return "Castle 5k";
		case 29:
			return "Castle 12.5k";
		case 30:
			return "Castle 25k";
		case 31:
			return "Castle 53k";
		case 32:
			return "Castle 106k";
		case 33:
			return "Space 250m";
		case 34:
			return "Space 1000m";
		case 35:
			return "Space 2500m";
		case 36:
			return "Space 5k";
		case 37:
			return "Space 12.5k";
		case 38:
			return "Space 25k";
		case 39:
			return "Space 53k";
		case 40:
			return "Space 106k";
		default:
			return "";
		}
	}

	/// <summary>
	/// Builds the scene key from levelType and levelDistance and returns false only for Castle100,
	/// Castle400, Castle1000, Space400 and Space1000.
	/// </summary>
	public static bool shouldRescaleLevelCamera()
	{
		string sceneName = Instance.levelType + Instance.levelDistance;
		return !(sceneName == "Castle100") && !(sceneName == "Castle400") && !(sceneName == "Castle1000") && !(sceneName == "Space400") && !(sceneName == "Space1000");
	}

	/// <summary>
	/// Returns true in every case, so RescaleCharacter always shrinks its object.
	/// </summary>
	public static bool shouldRescaleLevel()
	{
		return true;
	}

	/// <summary>
	/// Display names for character ids 0 to 6; any other id gives an empty string.
	/// </summary>
	public static string numJoueurToNom(int num)
	{
		switch (num)
		{
		case 0:
			return "Bob";
		case 1:
			return "Jason";
		case 2:
			return "Betty";
		case 3:
			return "Efia";
		case 4:
			return "Assane";
		case 5:
			return "Youri";
		case 6:
			return "Anna";
		default:
			return "";
		}
	}

	/// <summary>
	/// Ids 0, 2 and 5 are open from the start; 1, 3, 4 and 6 follow the bull, horse, pig and frog
	/// flags; any other id is locked.
	/// </summary>
	public static bool joueurUnlocked(int num)
	{
		switch (num)
		{
		case 0:
			return true;
		case 1:
			if (Instance.bullUnlocked)
			{
				return true;
			}
			return false;
		case 2:
			return true;
		case 3:
			if (Instance.horseUnlocked)
			{
				return true;
			}
			return false;
		case 4:
			if (Instance.pigUnlocked)
			{
				return true;
			}
			return false;
		case 5:
			return true;
		case 6:
			if (Instance.frogUnlocked)
			{
				return true;
			}
			return false;
		default:
			return false;
		}
	}

	/// <summary>
	/// Takes a key in the same type-plus-distance form, e.g. "Space1000", compared
	/// case-sensitively. Outside multiplayer, or with a valid multiplayer right or PRO, a fixed
	/// free list opens, and a licence or PRO adds a second list; otherwise only Track100 opens.
	/// </summary>
	public static bool levelUnlocked(string s)
	{
		if (multiplayerOk() || !RetainedUserPicksScript.Instance.multiplayerGame || Instance.proVersion)
		{
			// Checked first so that licensed or PRO users get true for Steeple2000 before the free
			// list reaches its explicit false.
			if (Instance.licencePurchased || Instance.proVersion)
			{
				if (s.Equals("Track5000") || s.Equals("Track10000") || s.Equals("Steeple2000") || s.Equals("Steeple5000") || s.Equals("Steeple10000") || s.Equals("Trail1000") || s.Equals("Trail2000") || s.Equals("Trail5000") || s.Equals("Castle1000") || s.Equals("Space1000") || s.Equals("Space2000") || s.Equals("Space5000"))
				{
					return true;
				}
			}
			if (s.Equals("Track100"))
			{
				return true;
			}
			if (s.Equals("Track400"))
			{
				return true;
			}
			if (s.Equals("Track1000"))
			{
				return true;
			}
			if (s.Equals("Track2000"))
			{
				return true;
			}
			if (s.Equals("Steeple100"))
			{
				return true;
			}
			if (s.Equals("Steeple400"))
			{
				return true;
			}
			if (s.Equals("Steeple1000"))
			{
				return true;
			}
			// Reached only without a licence or PRO, since those cases have already returned true
			// for this key.
			if (s.Equals("Steeple2000"))
			{
				return false;
			}
			if (s.Equals("Trail100"))
			{
				return true;
			}
			if (s.Equals("Trail400"))
			{
				return true;
			}
			if (s.Equals("Trail1000"))
			{
				return true;
			}
			if (s.Equals("Castle100"))
			{
				return true;
			}
			if (s.Equals("Castle400"))
			{
				return true;
			}
			if (s.Equals("Space100"))
			{
				return true;
			}
			if (s.Equals("Space400"))
			{
				return true;
			}
			return false;
		}
		// Multiplayer without the right to play it: only the first track level stays open.
		if (s.Equals("Track100"))
		{
			return true;
		}
		return false;
	}
}
