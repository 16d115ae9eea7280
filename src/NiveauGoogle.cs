/*
 * Manages the player's stored progress and shop actions on the menu, all through fields of the
 * Preferences singleton. Buying coins, bombs or passes changes those fields, calls SaveToCloud and
 * majAffichage to refresh the on-screen counters, and reports the result through
 * MenuControl.afficheInfo. getWriteBytes packs the saved fields into a fixed 49-byte layout, and
 * ProcessCloudData reads that same layout back, updating the multiplayer and PRO expiry text as it
 * goes. Purchases of real products go through standaloneBuyProduct, which needs internet access
 * and a logged-in client before it opens a web purchase page. majQuetes checks distance, level and
 * hurdle results and unlocks achievements and characters.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Events;
using SimpleJSON;
using System;
using System.Text;

public class NiveauGoogle : MonoBehaviour {

	/// <summary>
	/// This flag is only ever set to false.
	/// </summary>
	private bool mSaving = false;

	private TimeSpan mPlayingTime;


	public Text nbPieces;

	public Text nbBombes;

	public IOSInAppManager iosInApp;

	void Start()
	{
		mSaving = false;
	}



	public void nbPiecesIncrease()
	{
		Preferences.Instance.nbPieces++;
	}

	public void addPROPass()
	{
		// The duration is multiplied with long literals because 92 days is 7,948,800,000 ms, which
		// exceeds the int range.
		int nbDays = 92;
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded)
		{

				// Expiry times are stored in milliseconds, taken from DateTime.Now ticks. An
				// expired or unset pass restarts from now, while an active one is extended from
				// its current end, so the remaining days add up.
				if(Preferences.Instance.validitePRO <= (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond))
				{
				Preferences.Instance.validitePRO = (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond)  + nbDays * 24L * 3600L * 1000L;
				// Each cloud-side purchase also bumps timePlayedOld by 1.
				Preferences.Instance.timePlayedOld += 1;
				SaveToCloud();
				majAffichage(false);
				GetComponent<MenuControl>().afficheInfo("Item successfully bought !");
			}
			else
			{
				Preferences.Instance.validitePRO += nbDays * 24L * 3600L * 1000L;
					Preferences.Instance.timePlayedOld += 1;
				SaveToCloud();
				majAffichage(false);
				GetComponent<MenuControl>().afficheInfo("Item successfully bought !");
				}

		}
	}


	public void addPieces()
	{
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded)
		{
			// Coins are granted only when both the connection flag and the loaded-save flag are
			// set; otherwise only a message is shown.
			Preferences.Instance.nbPieces += 1000;
			Preferences.Instance.timePlayedOld += 1;
			SaveToCloud();
			majAffichage(false);
			GetComponent<MenuControl>().afficheInfo("Pieces added successfully !");
		}
		else
			GetComponent<MenuControl>().afficheInfo("You need to be connected to Google Play Game services to be able to buy something with your coins !");
	}


	/// <summary>
	/// The score is the rounded value of f, plus 2 for first place when f &gt; 1 or plus 1 when f
	/// &lt;= 1, plus nbImpact. Math.Round rounds halves to even, so f 2.6, first and nbImpact 1
	/// gives 3 + 2 + 1 = 6, while f 2.5 rounds to 2.
	/// </summary>
	public int retourneNbPoints(float f, bool first, int nbImpact)
	{
		int nbPointsTemp = 0;
		nbPointsTemp += (int)Math.Round(f);
		if (first)
		{
			if (f>1)
				nbPointsTemp += 2;
			else
				nbPointsTemp +=1;
		}
		nbPointsTemp += nbImpact;
		return nbPointsTemp;
	}

	public void majPointsJoueur(float f, bool first, int nbImpact)
	{
		retourneNbPoints(f,first, nbImpact);
	}



	public void UnlockAchievement(string achId)
	{
	}

	/// <summary>
	/// Distance milestones are checked independently of each other, so a single call can unlock
	/// several achievements at once.
	/// </summary>
	public void majQuetes ()
	{
		double dst = Preferences.Instance.dstParcourue;
		if (dst > 1000)
		{
			UnlockAchievement("ACHIEVEMENT_ID_01");
		}
		if (dst > 5000)
		{
			UnlockAchievement("ACHIEVEMENT_ID_02");
		}
		if (dst > 10000)
		{
			UnlockAchievement("ACHIEVEMENT_ID_03");
		}
		if (dst > 20000)
		{
			UnlockAchievement("ACHIEVEMENT_ID_04");
		}
		if (dst > 42125) {
			UnlockAchievement("ACHIEVEMENT_ID_05");
		}
		// Level number 19 unlocks the frog character, regardless of distance.
		if (GameObject.Find("Parametres").GetComponent<Niveau>().numero == 19) {
			UnlockAchievement("ACHIEVEMENT_ID_06");
			Preferences.Instance.frogUnlocked = true;
		}
		if (dst > 42125) {
			UnlockAchievement("ACHIEVEMENT_ID_07");
			Preferences.Instance.horseUnlocked = true;

		}
		// On level 3, a final time under 270 unlocks the pig character.
		if (GameObject.Find("Parametres").GetComponent<Niveau>().numero == 3 && GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerExtras>().ftempsFinal < 270) {
			UnlockAchievement("ACHIEVEMENT_ID_08");
			Preferences.Instance.pigUnlocked = true;
		}
		if (GameObject.FindGameObjectWithTag("Player").GetComponent<ANT_Mobile_Stride_HR>().moonRunTrouve && GetComponent<Niveau>().nbHaies > 0) {
			// This computes the share of hurdles cleared without contact, as a percentage. For
			// example, 20 hurdles with 1 contact give 100 * 19 / 20 = 95, which unlocks the
			// achievement; the nbHaies > 0 guard prevents dividing by zero.
			if (Mathf.RoundToInt (100f * ((GetComponent<Niveau>().nbHaies - GameObject.FindGameObjectWithTag ("Player").GetComponent<PlayerExtras> ().nbContactHaie)) / GetComponent<Niveau>().nbHaies) >= 95) {
				UnlockAchievement ("ACHIEVEMENT_ID_09");
			}
		}




	}

	public void addBombPack()
	{
		// Unlike the coin-based purchases, this grant does not check the connection flags and
		// saves both to the cloud and to the local player settings.
		Preferences.Instance.nbBombes += 50;
		Preferences.Instance.timePlayedOld += 1;
		SaveToCloud();
		GetComponent<PlayerManager>().savePlayerSettings();
		majAffichage(false);
		GetComponent<MenuControl>().afficheInfo("Item successfully bought !");
	}

	public void buyBombesPackWithCoins()
	{
		// The check is strictly greater than the price, so a balance of exactly 200 coins is
		// refused; buyOneBombeWithCoins below uses the same rule with 20.
		if (Preferences.Instance.nbPieces > 200)
		{
			Preferences.Instance.nbPieces -= 200;
			Preferences.Instance.nbBombes += 50;
			majAffichage(false);
			GetComponent<MenuControl>().afficheInfo("Item successfully bought !");
			GetComponent<PlayerManager>().savePlayerSettings();
		}
			else
			GetComponent<MenuControl>().afficheInfo("Not enough coins to buy this pack !");
	}

	public void addDaysMultiPass (long nbDays)
	{
		if (Preferences.Instance.googleConnected && Preferences.Instance.savedGameLoaded)
		{
			if (Preferences.Instance.validiteMultiplayer <= (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond)) {
				// Because nbDays is a long, the whole product is computed as a long; 366 days give
				// 31,622,400,000 ms.
				Preferences.Instance.validiteMultiplayer = (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond) + nbDays * 24 * 3600 * 1000;
				Preferences.Instance.timePlayedOld += 1;
				SaveToCloud ();
				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			} else {
				Preferences.Instance.validiteMultiplayer += nbDays * 24 * 3600 * 1000;
				Preferences.Instance.timePlayedOld += 1;
				SaveToCloud ();
				majAffichage (false);
				GetComponent<MenuControl> ().afficheInfo ("Item successfully bought !");
			}
		}
	}

	public void add1YearMultiPass()
	{
		addDaysMultiPass(366);
	}

	public void add6MonthsMultiPass()
	{
		addDaysMultiPass(183);
	}


	public void buy10DaysMultiWithCoins()
	{
		GetComponent<MenuControl>().afficheInfo ("Not available for now.");
	}

	public void buyOneBombeWithCoins()
	{
		if (Preferences.Instance.nbPieces > 20)
		{
			Preferences.Instance.nbPieces-=20;
			Preferences.Instance.nbBombes+=1;
			majAffichage(false);
			GetComponent<MenuControl>().afficheInfo("Item successfully bought !");
			GetComponent<PlayerManager>().savePlayerSettings();
		}
		else
			GetComponent<MenuControl>().afficheInfo("Not enough coins to buy this pack !");
	}



	// Process bytes from the cloud or from local storage.
	private void ProcessCloudData(byte[] cloudData)
	{
		// A null buffer leaves every preference untouched; it stands for a save that does not
		// exist yet.
		if (cloudData == null)
		{
			Debug.Log("No data saved to the cloud yet...");
			return;
		}
		Debug.Log("Decoding cloud data from bytes.");

		// Each block is read only if the buffer is long enough to hold it, so shorter saves fill
		// only their leading fields. Layout: 0 coins (int32), 4 bombs (int32), 8 multiplayer
		// expiry (int64 ms), 16 distance (double), 24 time played (int64), 32 to 35 unlock flags,
		// 36 users created (int32), 40 updated flag, 41 PRO expiry (int64 ms).
		if (cloudData.Length >= 4)
		Preferences.Instance.nbPiecesOld = BitConverter.ToInt32(cloudData, 0);
		if (cloudData.Length >= 8)
		{
			byte[] nbBombesOldTab = new byte[4];
			for (int i = 0; i < 4; i++)
				nbBombesOldTab[i] = cloudData[4+ i];
			Preferences.Instance.nbBombesOld = BitConverter.ToInt32(nbBombesOldTab, 0);
		}
		if (cloudData.Length >= 16) {
			byte[] validiteMultiOldTab = new byte[8];
			for (int i = 0; i < 8; i++)
				validiteMultiOldTab [i] = cloudData [8 + i];
			Preferences.Instance.validiteMultiplayer = BitConverter.ToInt64(validiteMultiOldTab, 0);
			// The remaining days are truncated toward zero; for example, 10 days and 5 hours left
			// shows 10, and an expired pass gives zero or a negative number.
			long nbJours = (Preferences.Instance.validiteMultiplayer - (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond)) / 1000 / 3600 / 24;
			if (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond < Preferences.Instance.validiteMultiplayer) {
				GetComponent<MenuControl> ().googleMultiTimeLeftText.text = "You have " + nbJours.ToString () + " days left";
				Preferences.Instance.licencePurchased = true;
			} else {
				GetComponent<MenuControl> ().googleMultiTimeLeftText.text = "Subscribe or buy multiplayer pass";
			}


		}
		if (cloudData.Length >= 24)
		{
			byte[] dstParcOldTab = new byte[8];
			for (int i = 0; i < 8; i++)
				dstParcOldTab[i] = cloudData[16 + i];
			Preferences.Instance.dstParcourueOld = BitConverter.ToDouble(dstParcOldTab, 0);
			Debug.Log("Dst parcourue :" + Preferences.Instance.dstParcourueOld.ToString());

		}
		if (cloudData.Length >= 32)
		{
			byte[] timePlayedOldTab = new byte[8];
			for (int i = 0; i < 8; i++)
				timePlayedOldTab[i] = cloudData[24 + i];
			Preferences.Instance.timePlayedOld = BitConverter.ToInt64(timePlayedOldTab, 0);
			Debug.Log("Time played : " + Preferences.Instance.timePlayedOld.ToString());
		}
		if (cloudData.Length >= 36)
		{
			// A flag counts as set only when its byte equals exactly 1; any other value reads as
			// false.
			bool horseUnlockedOldBool = cloudData[32] == 1;
			Preferences.Instance.horseUnlockedOld = horseUnlockedOldBool;
			bool bullUnlockedOldBool = cloudData[33] == 1;
			bool billingInitCompleted = Preferences.Instance.billingInitCompleted;
			Preferences.Instance.frogUnlockedOld = (cloudData[34] == 1);
			Preferences.Instance.pigUnlockedOld = (cloudData[35] == 1);

		}
		if (cloudData.Length >= 41)
		{
			bool playerUpdatedBool = cloudData[40] == 1;
			Preferences.Instance.playerUpdatedAndroid = playerUpdatedBool;
			Debug.Log("Android player already updated : " + Preferences.Instance.playerUpdatedAndroid.ToString());
			byte[] nbUserCreatedTab = new byte[4];
			for (int i = 0; i < 4; i++)
				nbUserCreatedTab[i] = cloudData[36 + i];
			Preferences.Instance.nbUserCreatedAndroid = BitConverter.ToInt32(nbUserCreatedTab, 0);
			Debug.Log("nb User created Android : " + Preferences.Instance.nbUserCreatedAndroid.ToString());
		}

		if (cloudData.Length >= 49)
		{
			byte[] validiteProOldTab = new byte[8];
			for (int i = 0; i < 8; i++)
				validiteProOldTab[i] = cloudData[41 + i];
			Preferences.Instance.validitePRO = BitConverter.ToInt64(validiteProOldTab, 0);
			long nbJours = (Preferences.Instance.validitePRO - (System.DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond)) / 1000 / 3600 / 24;
			Debug.Log("Days left PRO : " + nbJours.ToString());
			// PRO stays on if it was already on. Otherwise it needs at least one whole remaining
			// day, so 20 hours left gives nbJours 0 and does not enable it.
			Preferences.Instance.proVersion = (Preferences.Instance.proVersion || nbJours>0);
			if(Preferences.Instance.proVersion)
				GetComponent<MenuControl>().setPROIndicatorON();
			else
				GetComponent<MenuControl>().setPROIndicatorOFF();
			// The lock panel is shown once, until the "PROLockAsked" PlayerPrefs key becomes
			// non-zero.
			if (Preferences.Instance.proVersion && PlayerPrefs.GetInt("PROLockAsked", 0) == 0) {
				GetComponent<MenuControl> ().showPROConfigurationLockPanel ();
			}
			if (Preferences.Instance.proVersion || nbJours > 0)
				GetComponent<MenuControl> ().googlePROTimeLeftText.text = "PRO enabled, you have " + nbJours.ToString () + " days left";
			else
				GetComponent<MenuControl>().googlePROTimeLeftText.text = "Buy PRO";
		}

		Debug.Log("Merging with existing game progress.");
	}

	public void majAffichage(bool affichageLoadingPanel)
	{
		if (GameObject.Find("timePlayed") != null)
		{
			// For example, 3725 seconds gives 1 hour and 125 seconds, which is 2 minutes,
			// displayed as "1:02".
			int heures = (int)Preferences.Instance.timePlayed / 3600;
			int minutes = (int)(Preferences.Instance.timePlayed - heures * 3600) / 60;
			GameObject.Find("timePlayed").GetComponent<Text>().text = "" + heures + ":" + (minutes < 10 ? "0" : "") + minutes;
		}
		if (GameObject.Find("dstParcourue") != null)
		{
			float dstRetenue;
			
				if(Preferences.Instance.ridingMode)
				{
					// The distance is shown with one decimal, truncated down; for example, 12345
					// gives floor(123.45) = 123, then 12.3 km.
					dstRetenue =  Mathf.Floor((float)Preferences.Instance.cyclingDistance / 100);
					dstRetenue /= 10;
				}
				else
				{
					dstRetenue =  Mathf.Floor((float)Preferences.Instance.dstParcourue / 100);
					dstRetenue /= 10;
				}
				GameObject.Find("dstParcourue").GetComponent<Text>().text = "" + dstRetenue.ToString() + " km";
		}
		if(nbPieces != null)
		{
			
			nbPieces.text = Preferences.Instance.nbPieces.ToString();
		}
		if(nbBombes != null)
		{
			nbBombes.text = Preferences.Instance.nbBombes.ToString();
		}
		// The loading panel is hidden only when requested and when both the "connectingToGoogle"
		// and "Interface" objects exist.
		if ((GameObject.Find("connectingToGoogle") != null && GameObject.Find("Interface") != null) && affichageLoadingPanel)
			GameObject.Find("Interface").GetComponent<MenuControl>().hideGoogleLoadingPanel();
	}

	public void checkAffichageRateApp()
	{
	}


	//This function is used to store all the data in a bytearray which will be uploaded on the saved games
	public void getWriteBytes(ref byte[] data)
	{
		Debug.Log("Saving to 1");
		byte[] nbPiecesPlayed = new byte[4];
		// BitConverter uses the machine's byte order, which is also the order ToInt32 and ToInt64
		// use when reading back.
		nbPiecesPlayed = BitConverter.GetBytes(Preferences.Instance.nbPiecesOld);
		for (int i = 0; i < 4; i++)
			data[i] = nbPiecesPlayed[i];
		Debug.Log("Saving to 2");
		byte[] nbBombesPlayed = new byte[8];
		Debug.Log("Saving to 3");
		nbBombesPlayed = BitConverter.GetBytes(Preferences.Instance.nbBombesOld);
		Debug.Log("Saving to 4");
		byte[] validiteMultiplayerPlayed = new byte[8];
		validiteMultiplayerPlayed = BitConverter.GetBytes(Preferences.Instance.validiteMultiplayer);
		Debug.Log("Saving to 5");
		for (int i = 0; i < 4; i++)
		{
			data[4 + i] = nbBombesPlayed[i];
			Debug.Log("Saving to 1+" + i.ToString());
		}
		for (int i = 0; i < 8; i++)
		{
			data[8 + i] = validiteMultiplayerPlayed[i];
			Debug.Log("Saving to 1+" + i.ToString());
		}
		// The two temporary arrays are reused here: one for the distance written at 16 and one for
		// the time played written at 24.
		nbBombesPlayed = BitConverter.GetBytes(Preferences.Instance.dstParcourueOld);
		validiteMultiplayerPlayed = BitConverter.GetBytes(Preferences.Instance.timePlayedOld);
		for (int i = 0; i < 8; i++)
		{
			data[16 + i] = nbBombesPlayed[i];
		}
		for (int i = 0; i < 8; i++)
		{
			data[24 + i] = validiteMultiplayerPlayed[i];
		}
			



				data[32] = Preferences.Instance.horseUnlocked ? (byte)(1) : (byte)(0);
				data[33] = Preferences.Instance.bullUnlocked ? (byte)(1) : (byte)(0);
				data[34] = Preferences.Instance.frogUnlocked ? (byte)(1) : (byte)(0);
				data[35] = Preferences.Instance.pigUnlocked ? (byte)(1) : (byte)(0);
		
		byte[] nbUserCreatedByteTab = new byte[8];
		Debug.Log("Saving to 6");
		nbUserCreatedByteTab = BitConverter.GetBytes(Preferences.Instance.nbUserCreatedAndroid);
		Debug.Log("Saving to 7");
		for (int i = 0; i < 4; i++)
		{
			data[36 + i] = nbUserCreatedByteTab[i];
			Debug.Log("Saving to 1+" + i.ToString());
		}
		data[40] = Preferences.Instance.playerUpdatedAndroid ? (byte)(1) : (byte)(0);

		// The PRO expiry, in milliseconds, occupies bytes 41 to 48, the last field of the layout.
		validiteMultiplayerPlayed = BitConverter.GetBytes(Preferences.Instance.validitePRO);
		Debug.Log("Saving to 41");
		for (int i = 0; i < 8; i++)
		{
			data[41 + i] = validiteMultiplayerPlayed[i];
			Debug.Log("Saving to 1+" + i.ToString());
		}
	}

	public void showAchievments()
	{
	}

	public void showLeaderBords()
	{
	}

	public void OnAddScoreToLeaderBoard(long l, string leaderboard) {
		
	}

	public void showSavedGames()
	{
	}

	public void afficheLogSavedGame()
	{
		Debug.Log("" + Preferences.Instance.nbBombes.ToString() + " " + Preferences.Instance.nbPieces.ToString() + " " + Preferences.Instance.timePlayed.ToString() + " " + Preferences.Instance.dstParcourue.ToString() + " " + Preferences.Instance.validiteMultiplayer.ToString() + " " + Preferences.Instance.bullUnlocked.ToString() + " " + Preferences.Instance.frogUnlocked.ToString() + " " + Preferences.Instance.horseUnlocked.ToString() + " " + Preferences.Instance.pigUnlocked.ToString() + " " + Preferences.Instance.googleConnected.ToString() + " " + Preferences.Instance.savedGameLoaded.ToString() + " ");
	}

	public void LoadFromCloud()
	{
	}


	public void SaveToCloud()
	{
		
	}

	//---------- IN APP PURCHASES

	public void purchase50BombPack()
	{
		GetComponent<MenuControl>().afficheInfo("Purchasing is not available for now, contact us for more information.");
	}

	public void purchaseJason()
	{
		standaloneBuyProduct("j-character");
	}

	public void purchaseFullLicence()
	{
		standaloneBuyProduct("full-version");
	}

	public void purchase6MMulti()
	{
		standaloneBuyProduct("6-month-multi");
	}

	public void purchase1YMulti()
	{
		standaloneBuyProduct("1-year-multi");
	}

	public void wantToSubscribeMultiAbo()
	{
		standaloneBuyProduct("subscribe");
	}

	public void standaloneBuyProduct(string product)
	{
		// Without internet access no purchase page is opened; with access, the client must be
		// logged in first.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			GetComponent<MenuControl>().afficheInfo("No internet access. Please check connection.");
		}
		else
		{
			if (Preferences.Instance.windowsClientLoggedIn)
			{
				// The token passed to the page is the stored client token without its first 7
				// characters, so that token must be at least 7 characters long. After opening the
				// page, the client is logged out.
				Application.OpenURL("https://tordalor.fr/buy-arcade-fitness/" + product + "?token=" + Preferences.Instance.tordalorClientToken.Substring(7));
				GetComponent<ClientManager>().wantToLogout();
			}
			else
			{
				GetComponent<MenuControl>().afficheInfo("Please Log In with your client account before purchasing the app.");
			}
		}
	}

	public void wantToSubscribePRO(string produit)
	{
		GetComponent<MenuControl>().afficheInfo("PRO Subscription not available please consider buying 3 Month PRO pass or contact us.");
	}

	public void wantToSubscribePRO2()
	{
		wantToSubscribePRO("pro_2_subscription");
	}

	public void wantToSubscribePRO5()
	{
		wantToSubscribePRO("pro_5_subscription");
	}

	public void wantToSubscribePRO10()
	{
		wantToSubscribePRO("pro_10_subscription");
	}

	public void purchase3MPRO(string produit)
	{
		// Only the three known pass identifiers are mapped to a product; any other value does
		// nothing.
		if (produit == "pro_3months_pass_2")
		{
			standaloneBuyProduct("3-month-pro-2");
		}
		else if (produit == "pro_3months_pass_5")
		{
			standaloneBuyProduct("3-month-pro-5");
		}
		else if (produit == "pro_3months_pass_10")
		{
			standaloneBuyProduct("3-month-pro-10");
		}
	}

	public void purchase3MPRO_2()
	{
		purchase3MPRO("pro_3months_pass_2");
	}

	public void purchase3MPRO_5()
	{
		purchase3MPRO("pro_3months_pass_5");
	}

	public void purchase3MPRO_10()
	{
		purchase3MPRO("pro_3months_pass_10");
	}
}
