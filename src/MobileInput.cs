/*
 * Turns keyboard, gamepad and on-screen button input into player actions and menu commands. Touch
 * UI calls the public methods directly. LateUpdate polls the input axes and routes them to the
 * same methods. It also routes them to the MainMenuControl found on "Interface". Actions go to the
 * PlayerExtras on the object tagged "Player".
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MobileInput : MonoBehaviour {

	public GameObject input;
	public Vector2 joystickValue;
	public MainMenuControl mmc;

	StandaloneInputModule sim;
	string submitButton;

	private float _timeJump, _timeSubmit;
	
	public void StoreJoystick(Vector2 value)
	{
		joystickValue = value;
	}
	
	public void Jump()
	{
		input.GetComponent<PlayerExtras>().onJump();
		// Until the first jump is recorded, each action also notifies the AfficheBouton on this
		// object.
		if(!Preferences.Instance.firstJumpDone)
			GetComponent<AfficheBouton>().onTouchButton ();
	}

	public void Petard()
	{
		input.GetComponent<PlayerExtras>().onScreenPetard();
	}

	public void DemiTour()
	{
		input.GetComponent<PlayerExtras>().onDemiTour();
		if(!Preferences.Instance.firstJumpDone)
			GetComponent<AfficheBouton>().onTouchButton ();
	}

	public void moveLeft()
	{
		input.GetComponent<PlayerExtras>().moveLeft();
		if(!Preferences.Instance.firstJumpDone)
			GetComponent<AfficheBouton>().onTouchButton ();
	}

	public void moveRight()
	{
		input.GetComponent<PlayerExtras>().moveRight();	
		if(!Preferences.Instance.firstJumpDone)
			GetComponent<AfficheBouton>().onTouchButton ();
	}

	void Awake () {
		
	}

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void LateUpdate () {

		// The menu controller and player are looked up lazily, so they can appear in the scene
		// after this object does.
		if(mmc == null && GameObject.Find ("Interface") != null) 
		{
			mmc = GameObject.Find ("Interface").GetComponent<MainMenuControl>();
		}

		if(input == null)
			input = GameObject.FindGameObjectWithTag ("Player");

		if(input != null)
		{
			if(Input.GetKeyDown("i") && mmc.ui.active)
			{
				mmc.hideUI();
			}
				
			if(Input.GetButtonDown ("Jump"))
			{
				Jump();
			}

			if(Input.GetButtonDown ("UTurn"))
			{
				DemiTour();
			}

			if(Input.GetButtonDown ("xButton"))
			{
				mmc.changeView();
			}

			if(Input.GetButtonDown ("Petard"))
			{
				Petard();
			}
					
			// The press is read as a button, and its direction comes from the axis sign. A zero
			// axis triggers neither move.
			if(Input.GetButtonDown ("Horizontal"))
			{
				if(Input.GetAxis ("Horizontal")< 0)
				{
					moveLeft();
				}
				
				else if(Input.GetAxis ("Horizontal")>0)
				{
					moveRight();
				}
			}

			// Speed changes are ignored in Track3rd stride mode and while a single panel is open.
			if(mmc.ant_stride.strideType != (int)Type_stride.Track3rd && !mmc.isShowingOnePanel())
			{
				// && binds tighter than ||, so the down arrow key alone also lowers the speed.
				if(Input.GetButtonDown ("Vertical") && Input.GetAxis ("Vertical")< 0 || Input.GetKeyDown("down"))
				{
					mmc.dicreaseAISPeed();
					mmc.setAISpeed();
				}
				else if(Input.GetButtonDown ("Vertical") && Input.GetAxis ("Vertical")> 0 || Input.GetKeyDown("up"))
				{
					mmc.increaseAISpeed();
					mmc.setAISpeed();
				}
			}

			if(Input.GetKeyDown(KeyCode.LeftShift))
			{
				moveLeft();
			}
			
			if(Input.GetKeyDown(KeyCode.RightShift))
			{
				moveRight();
			}

			if(Input.GetKeyDown(KeyCode.V))
			{
				mmc.changeView();
			}
			
			// Closing takes priority in order: the no-sensor panel, then any open menu. Only when
			// neither is showing does the quit panel open.
			if(Input.GetButtonDown ("Cancel") || Input.GetButtonDown ("Start"))
			{
				if(mmc.isShowingNoSensorPanel)
				{
					mmc.hidenoSensorPanel();
				}
				else if(mmc.affichageMenuEnCours())
				{
					mmc.hideAllPanel();
				}
				else
				{
					mmc.showQuitPanel();
				}
			}
		}
	}

	float[] lastAxis = new float[2];

}
