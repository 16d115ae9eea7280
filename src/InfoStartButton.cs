using UnityEngine;
using UnityEngine.UI;

public class InfoStartButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

	/// <summary>
	/// Both handlers need an active object named Interface with a PUNMenu, or the call throws.
	/// </summary>
	public void onSetInfo1Min()
	{
		GameObject.Find ("Interface").GetComponent<PUNMenu> ().onSet1MinStart ();
	}

	public void onSetInfo5Min()
	{
		GameObject.Find ("Interface").GetComponent<PUNMenu> ().onSet5MinStart ();
	}

	// Update is called once per frame
	void Update () {
		
	}
}
