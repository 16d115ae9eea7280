using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The bottom banner of a race ("BandeauBas"): one line per racer in the order of their rank, with
/// the gap to the local player in metres (ahead +, behind -). Online, NetworkPlayer gives the local
/// player; in a solo race it is the racer tagged "Player".
/// </summary>
public class InfoJoueursRace : MonoBehaviour
{
	public Transform joueurLocal;
	public Text[] lignes;

	private Niveau _niveau;

	void Update()
	{
		if (_niveau == null)
		{
			_niveau = GameObject.Find("Parametres").GetComponent<Niveau>();
		}

		if (joueurLocal == null)
		{
			GameObject player = GameObject.FindGameObjectWithTag("Player");
			if (player == null)
			{
				return;
			}
			joueurLocal = player.transform;
		}

		PlayerExtras peLocal = joueurLocal.GetComponent<PlayerExtras>();
		// Same scale as PlayerExtras.calculateVirtualSpeed: 3 units a metre running, 1.2 riding.
		float unitesParMetre = Preferences.Instance.ridingMode ? 1.2f : 3f;

		int ligne = 0;
		for (int rang = 1; rang <= _niveau.TableauJoueur.Length; rang++)
		{
			for (int i = 0; i < _niveau.TableauJoueur.Length; i++)
			{
				PlayerExtras pe = _niveau.TableauJoueur[i];
				if (pe == null || pe.rang != rang || ligne >= lignes.Length)
				{
					continue;
				}

				string texte = rang + ". " + pe.nom;
				if (pe != peLocal)
				{
					int ecart = Mathf.RoundToInt((pe.distanceParcourue - peLocal.distanceParcourue) / unitesParMetre);
					texte += "  " + (ecart >= 0 ? "+" : "") + ecart + " m";
				}
				lignes[ligne].text = texte;
				ligne++;
			}
		}

		// Lines left over when fewer racers are ranked are emptied.
		for (; ligne < lignes.Length; ligne++)
		{
			lignes[ligne].text = "";
		}
	}
}
