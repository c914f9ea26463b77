/*
 * Drives the main menu: the title screen, act-tabbed level selection and a settings popup, plus a
 * static GameParams holder whose values outlive scene loads. Awake registers the instance and
 * reads levelsComplite from SPlayerPrefs. Start either runs the menu animations directly or leaves
 * them to ShowAbout, whose text fade leads through PlaceEdge to the same animations.
 * PlayButtonPress moves to level select and BackToTitle reverses it, while the tab methods slide
 * both tab containers in 500-unit Z steps. MenuButtonScript instances read levelsComplite,
 * levelsPerActs and updateButtons from this class.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using Soomla.Store;
/// <summary>
/// Static fields keep their values across Application.LoadLevel. EndGameScript appends currentRow
/// to its row label.
/// </summary>
public static class GameParams
{
	public static int currentRow;
	public static float lasttimeAdvShown;
	public static bool loggedIn;
	/// <summary>
	/// This starts true and is cleared by ShowAbout, so later menu loads in the same run skip
	/// straight to StartMenuAnimations.
	/// </summary>
	public static bool showAbout=true;

}

public class MenuScipts: MonoBehaviour 
{

	public AudioClip menuUpSound;
	public AudioClip menuDownSound;
	public AudioClip clickSound;
	public int selectedTab = 1;
	public int numbersOfActs = 4;
	/// <summary>
	/// Both arrays are indexed by act number minus one and need at least numbersOfActs entries,
	/// since every loop over acts indexes them.
	/// </summary>
	public Transform[] bluredActsHolder;
	public Transform[] ActsHolder;
	/// <summary>
	/// Set in Awake, so it holds the most recently awakened menu.
	/// </summary>
	static MenuScipts _instance = null;
	
	
	public Transform startScreen;
	public Transform levelScreen;
	public Transform Colletcables;
	public Transform UpButton;
	public Transform DownButton;
	public RectTransform buttons;
	public RectTransform noAdsButton;
	public RectTransform soundButton;
	public RectTransform edge;
	public RectTransform emptyEdge;
	public RectTransform label;

	public RectTransform rowLabel;
	
	public Transform TabsContainer;
	public Transform BluredTabContainer;
	
	/// <summary>
	/// Entry i is the level count of act i+1. LoadLevel and MenuButtonScript sum the entries before
	/// the chosen act.
	/// </summary>
	public int[] levelsPerActs;
	
	public int rotationSpeed = 30;
	
	private bool inSelectLevelMenu;
	
	/// <summary>
	/// A short pulse raised by UpdateButtons that buttons poll in their Update.
	/// </summary>
	public bool updateButtons;
	public int levelsComplite;
	
	
	
	public static MenuScipts instance
	{
		get
		{
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		// On a first run the key is written as 0 so later reads find it, and levelsComplite keeps
		// its serialized value.
		if (SPlayerPrefs.HasKey ("levelsComplite"))
		{
			levelsComplite = SPlayerPrefs.GetInt("levelsComplite",0);
		}
		else
		{
			SPlayerPrefs.SetInt("levelsComplite",0);
		}
	}
	/// <summary>
	/// Rereads the best streak and progress, then pulses updateButtons so every level button
	/// re-evaluates its lock.
	/// </summary>
	public void SaveLoaded()
	{
		if(SPlayerPrefs.GetInt("Row",0) != 0)
		{
			rowLabel.GetComponent<Text>().text = "The best level streak: " +  SPlayerPrefs.GetInt("Row",0);
		}
		this.levelsComplite = SPlayerPrefs.GetInt("levelsComplite",0);
		StartCoroutine(UpdateButtons());
	}
	public IEnumerator UpdateButtons()
	{
		updateButtons = true;
		// Holding the flag for 0.1 s spans the frames in that window, giving each button's Update
		// a chance to see it.
		yield return new WaitForSeconds(0.1f);
		updateButtons = false;
	}
	private bool placeEdgeCall;
	void PlaceEdge()
	{
		// ShowAbout attaches PlaceEdge as the completion of every Text fade under edge, so the
		// flag lets only the first call animate.
		if(!placeEdgeCall)
		{
			placeEdgeCall = true;
			edge.DOAnchorPos3D(new Vector3(0,72,-45),2);
			edge.DOSizeDelta(new Vector2(22,32),2);
			// When the edge finishes turning, the spin resumes at 30 and the edge is swapped for
			// emptyEdge before the menu animations start.
			edge.DOLocalRotate(new Vector3(0,0,-90),2,RotateMode.WorldAxisAdd).OnComplete( ()=>
			                                                                              {
				rotationSpeed = 30;

				emptyEdge.gameObject.SetActive(true);
				edge.gameObject.SetActive(false);
				StartMenuAnimations();
			});
		}
	}

	public void ShowAbout()
	{
			GameParams.showAbout = false;
			emptyEdge.gameObject.SetActive(false);
			edge.gameObject.SetActive(true);
			rotationSpeed = 0;
			// The spinning child is reset to zero rotation while its speed is 0.
			Colletcables.GetChild(0).eulerAngles = Vector3.zero;
			foreach(Text t in edge.GetComponentsInChildren<Text>())
			{
				// Each text waits 1 s, then fades to transparent over 1 s.
				t.DOColor(new Color(Color.white.r,Color.white.g,Color.white.b,0),1).OnComplete(PlaceEdge).SetDelay(1f);
			}




	}


	// Use this for initialization
	void Start () 
	{

		
		if(PlayerPrefs.HasKey("Sound"))
		{
			// The preference is stored as 1 for on; any other value means off.
			MainGameController.instance.playMusic = PlayerPrefs.GetInt("Sound") == 1;
		}
		
		// While showAbout is still true nothing starts here, and ShowAbout must run to reach
		// StartMenuAnimations through PlaceEdge.
		if(!GameParams.showAbout)
		{
			emptyEdge.gameObject.SetActive(true);
			edge.gameObject.SetActive(false);
			StartMenuAnimations();
		}
	
	}

	void StartMenuAnimations()
	{
		// The streak label slides in only when a nonzero best streak has been saved.
		if(SPlayerPrefs.GetInt("Row",0) != 0)
		{
			rowLabel.DOAnchorPos(new Vector2(0, 25),0.6f);
		
			rowLabel.GetComponent<Text>().text = "The best level streak: " +  SPlayerPrefs.GetInt("Row",0);
		}
		Colletcables.DOLocalMoveY (-50, 0.6f);

		label.DOAnchorPos (new Vector2 (0, 130), 0.6f);
		buttons.DOAnchorPos (new Vector2 (buttons.anchoredPosition.x, 62), 0.6f);
		// Endless bob: 4 s to Z 50, then 4 s to Z -50, repeating until a KillAll stops it.
		Sequence s = DOTween.Sequence ();
		s.Append(Colletcables.DOLocalMoveZ(50,4));
		s.Append(Colletcables.DOLocalMoveZ(-50,4));
		s.SetLoops(-1);
   }
	
	// Update is called once per frame
	void Update () 
	{
		// Escape returns to the title from level select and otherwise quits.
		if (Input.GetKeyDown (KeyCode.Escape)) 
		{
			if(inSelectLevelMenu)
			{
				BackToTitle();
			}
			else
			{
				Application.Quit();
			}
		}
	}

	void FixedUpdate()
	{
		Colletcables.GetChild (0).Rotate (Vector3.back * Time.deltaTime * rotationSpeed);
	}
	
	public void LoadLevel(Transform button)
	{
		CloseSettings();
		// currentRow is cleared unless the saved Row is a multiple of 30, zero included. Row 0 or
		// 30 keeps it, while Row 31 resets it.
		if(SPlayerPrefs.GetInt("Row",0)%30 != 0)
		{
			GameParams.currentRow = 0;
		}

		GetComponent<AudioSource>().clip = clickSound;
		GetComponent<AudioSource>().Play();
		UpButton.gameObject.SetActive(false);
		DownButton.gameObject.SetActive(false);
		
		int ButtonNumber = int.Parse (button.name);
		// The name layout is the same as in MenuButtonScript: the button name is the act-local
		// level and the parent name after six characters is the act.
		int actNumber = int.Parse (button.parent.name.Remove (0, 6));
		if (actNumber == 1) 
		{
			
			BluredTabContainer.DOLocalMoveZ(3500,1);
			// The scene loads only after both containers fly out over 1 s. In act 1 the scene
			// index equals the button number.
			TabsContainer.DOLocalMoveZ(3500,1).OnComplete(()=>{
				Application.LoadLevel(ButtonNumber);
			});
		} 
		else 
		{
			// For later acts the scene index is the earlier acts' level total plus the button
			// number; levelsPerActs {10, 8} with act 3, button 4 gives 22.
			int levelsCount = 0;
			for(int i = 0; i < actNumber-1;i++)
			{
				levelsCount += levelsPerActs[i];
			}
			
			BluredTabContainer.DOLocalMoveZ(3500,1);
			TabsContainer.DOLocalMoveZ(3500,1).OnComplete(()=>{
				Application.LoadLevel(levelsCount+ButtonNumber);
			});
		}
		
		Colletcables.GetComponent<Animator> ().SetTrigger ("Create");
		Colletcables.DOLocalMove (new Vector3 (0, 0, 450), 1);
		Colletcables.GetChild (0).DORotate (Vector3.zero, 1, RotateMode.WorldAxisAdd);
		// Stops the FixedUpdate spin while DORotate returns the child to zero.
		rotationSpeed = 0;
	}
	
	public void SwitchTabsUp()
	{
		// selectedTab runs from 1 to numbersOfActs.
		if (selectedTab < numbersOfActs) 
		{
			GetComponent<AudioSource>().clip = menuUpSound;
			GetComponent<AudioSource>().Play();
			
			// The move uses the value before the increment, so going from tab 1 to 2 targets Z
			// -500. This equals (new tab − 1) × -500, matching SwitchTabDown.
			BluredTabContainer.DOLocalMoveZ ((selectedTab) * -500, 0.5f);
			
			TabsContainer.DOLocalMoveZ ((selectedTab) * -500, 0.5f);
			selectedTab++;
			
			if (selectedTab == numbersOfActs) 
			{
				UpButton.gameObject.SetActive(false);
			}
			if(!DownButton.gameObject.activeSelf)
			{
				DownButton.gameObject.SetActive(true);
			}
			// Blurred copies of earlier acts and of the new act are hidden, and the new act is
			// shown sharp.
			for (int i = 0; i < numbersOfActs; i++) 
			{
				if (i < selectedTab -1)
				{
					bluredActsHolder[i].gameObject.SetActive(false);
				}
				if (i == selectedTab -1) 
				{
					bluredActsHolder[i].gameObject.SetActive(false);
					ActsHolder [i].gameObject.SetActive (true);
				}
			}
			
		}
	}
	
	public void SwitchTabDown()
	{
		if (selectedTab > 1) 
		{
			GetComponent<AudioSource>().clip = menuDownSound;
			GetComponent<AudioSource>().Play();
			
			selectedTab--;
			BluredTabContainer.DOLocalMoveZ ((selectedTab-1) * -500, 0.5f);
			TabsContainer.DOLocalMoveZ ((selectedTab-1) * -500, 0.5f);
			if(selectedTab == 1)
			{
				DownButton.gameObject.SetActive(false);
			}
			if(!UpButton.gameObject.activeSelf)
			{
				UpButton.gameObject.SetActive(true);
			}
			// All acts are rebuilt: only the current act is sharp, earlier blurred copies are
			// hidden and later ones are shown.
			for (int i = 0; i <numbersOfActs; i++) 
			{
				if (i == selectedTab -1) 
				{
					bluredActsHolder[i].gameObject.SetActive(false);
					ActsHolder [i].gameObject.SetActive (true);
				}
				else 
				{
					ActsHolder [i].gameObject.SetActive (false);
					if(i < selectedTab -1)
					{
						bluredActsHolder[i].gameObject.SetActive(false);
					}
					else
					{
						bluredActsHolder[i].gameObject.SetActive(true);
					}
				}
			}
			
		}
	}
	
	public void PlayButtonPress()
	{
		// Tweens stop where they are without completing, including the bob loop.
		DOTween.KillAll(false);
		CloseSettings();
		Colletcables.GetComponent<Animator> ().SetTrigger ("Destroy");
		selectedTab = 1;
		
		GetComponent<AudioSource>().clip = clickSound;
		GetComponent<AudioSource>().Play();
		
		inSelectLevelMenu = true;
		startScreen.DOLocalMoveZ (-500, 1);
		BluredTabContainer.gameObject.SetActive (true);
		levelScreen.gameObject.SetActive (true);
		
		levelScreen.DOLocalMove (Vector3.zero, 1);
		
		BluredTabContainer.DOLocalMove (Vector3.zero, 1);
		// Act 1 is shown sharp and every other act only as its blurred copy.
		for (int i = 0; i < numbersOfActs; i++) 
		{
			if(i == 0)
			{
				bluredActsHolder[i].gameObject.SetActive(false);
				ActsHolder[i].gameObject.SetActive(true);
			}
			else
			{
				bluredActsHolder[i].gameObject.SetActive(true);
				ActsHolder[i].gameObject.SetActive(false);
			}
		}
		// The up arrow appears only once the tabs arrive; the down arrow stays hidden because tab
		// 1 is selected.
		TabsContainer.DOLocalMove (Vector3.zero, 1).OnComplete(() => 
		                                                       {
			UpButton.gameObject.SetActive(true);
			DownButton.gameObject.SetActive(false);
		});
	}
	
	public void BackToTitle()
	{

		DOTween.KillAll(false);
		// The bob loop is rebuilt because the KillAll above stopped it.
		Sequence s = DOTween.Sequence ();
        s.Append (Colletcables.DOLocalMoveZ (50,4));
        s.Append (Colletcables.DOLocalMoveZ (-50,4));
        s.SetLoops (-1);

		Colletcables.GetComponent<Animator> ().SetTrigger ("Create");
		inSelectLevelMenu = false;
		for (int i = 0; i < numbersOfActs; i++) 
		{
			bluredActsHolder[i].gameObject.SetActive(true);
			ActsHolder[i].gameObject.SetActive(false);
		}
		startScreen.DOLocalMoveZ (0, 1);
		levelScreen.DOLocalMoveZ (500, 1);
		BluredTabContainer.DOLocalMoveZ (3500, 1);
		// The arrows hide as the tween starts, and the level screen and blurred container are
		// deactivated once it completes.
		TabsContainer.DOLocalMoveZ (3500, 1).OnComplete(() => 
		                                                {
			levelScreen.gameObject.SetActive(false);
			BluredTabContainer.gameObject.SetActive(false);
		}).OnStart (() => 
		            {
			UpButton.gameObject.SetActive(false);
			DownButton.gameObject.SetActive(false);
		});
	}

	public void SettingsButtonPress()
	{
		if(settingsOpen)
		{
			CloseSettings();
		}
		else
		{
			OpenSettings();
		}
	}

	public void onSoundPress()
	{

		MainGameController.instance.playMusic = !MainGameController.instance.playMusic;
		int playMusic = MainGameController.instance.playMusic?1:0;
		PlayerPrefs.SetInt("Sound",playMusic);
		PlayerPrefs.Save();
	
		soundButton.GetComponent<Animator>().SetBool("Enable",MainGameController.instance.playMusic );
    }

    public void onADSPress()
	{
        Debug.Log(StoreInventory.GetItemBalance("no_ads"));
        // no_ads is bought only while its balance is zero.
        if(StoreInventory.GetItemBalance("no_ads") == 0)
        {
            StoreInventory.BuyItem("no_ads");
        }
	}

	private bool settingsOpen;

	void OpenSettings()
	{
		settingsOpen = true;
		noAdsButton.gameObject.SetActive(true);
		soundButton.gameObject.SetActive(true);
		// Music state and the toggle animation are synced from the saved preference before the
		// popup shows.
		if(PlayerPrefs.HasKey("Sound"))
		{
			bool status = PlayerPrefs.GetInt("Sound") == 1;
			MainGameController.instance.playMusic = status;
			soundButton.GetComponent<Animator>().SetBool("Enable",status);

		}
		
		// noAdsButton slides to y 105 and fades in over 0–0.2 s, then soundButton slides to y 205
		// and fades in over 0.2–0.4 s.
		Sequence s = DOTween.Sequence ();
		s.Append (noAdsButton.DOAnchorPos (new Vector2 (0, 105f), 0.2f));
		s.Insert (0, noAdsButton.GetComponent<Image> ().DOColor (new Color (Color.white.r, Color.white.g, Color.white.b, 1),0.2f));

		s.Append(soundButton.DOAnchorPos(new Vector2(0f,205f),0.2f));
		s.Insert (0.2f, soundButton.GetComponent<Image> ().DOColor (new Color (Color.white.r, Color.white.g, Color.white.b, 1),0.2f));
	}
	 void CloseSettings()
	{
		settingsOpen = false;
		
		Sequence s = DOTween.Sequence ();
		
		// This reverses OpenSettings: the sound button goes first, then noAds, and both are
		// deactivated once the sequence ends.
		s.Append(soundButton.DOAnchorPos (new Vector2 (0f, 0f),0.2f));
		s.Insert (0f, soundButton.GetComponent<Image> ().DOColor (new Color (Color.white.r, Color.white.g, Color.white.b, 0),0.2f));
		
		s.Append(noAdsButton.DOAnchorPos (new Vector2 (0f, 0f),0.2f));	
		s.Insert (0.2f, noAdsButton.GetComponent<Image> ().DOColor (new Color (Color.white.r, Color.white.g, Color.white.b, 0),0.2f));
		s.OnComplete(() => 
		{
			noAdsButton.gameObject.SetActive(false);
			soundButton.gameObject.SetActive(false);
		});

	}
}
