/*
 * Runs one level of a game built from stacked rotating circles. It animates the circles, edges and
 * player in, lets the up and down keys cycle which circle is active, and handles death,
 * completion, pausing and the return to the menu. The active index lives in _selectedLayer, and
 * assigning the selectedLayer property tweens every circle into a selected, behind or forehead
 * depth while retagging each child's physics layer, collider and sorting layer. At level start,
 * control passes from Start through the first circle's tween, then PlaceEdges, then the first
 * edge's rotation, and only then StartLevel, which sets the circles and player rotating. The Add
 * methods and the methods ending in Editor or Ed change layers instantly, with no tweens, and
 * build content under the selected circle.
 */
using UnityEngine;
using AppodealAds.Unity.Api;
using Soomla.Store;
using DG.Tweening;
using UnityEngine.UI;

public class LevelController : MonoBehaviour {
	public AudioClip changeUpAudio;
	public AudioClip changeDownAudio;
	public AudioClip deathAudio;
    public AudioClip StartLevelSound;
    public AudioClip EndLevelSound;
    /// <summary>
    /// PlaceEdges pairs entries 0 to 3 of this array with EdgesCollectables, so both need at least
    /// four elements.
    /// </summary>
    public Transform[] EdgesLevelContainers = new Transform[4];
	/// <summary>
	/// Holds the scaled time of the last layer switch; Update reopens switching 0.5 s after it.
	/// </summary>
	private float lastTimeSwitch;
	/// <summary>
	/// Blocks layer switching while it is true; set again by RestartLevel and cleared by StartLevel
	/// or by the tutorial branch of Start.
	/// </summary>
	private bool levelStartAnimationPlay = true;
	private bool layerCanBeSwitched = true;
    public GameObject Spike;
    public GameObject Platform;
    public GameObject Spikes;
    public GameObject EdgeContainer;
    public CollectableEdge[] EdgesCollectables;
    /// <summary>
    /// The layer code handles exactly three circles, or otherwise treats the array as two circles.
    /// </summary>
    public CircleContoller[]  circles;
	public int edgeCount = 0;
	public Character player;
    private bool levelOver = false;
    public bool gamePaused = false;
    public RectTransform pauseButton;
    public RectTransform playButton;
    public RectTransform menuButton;
    public int _selectedLayer;
	private bool playerDead = false;
	/// <summary>
	/// Start stores each circle's starting local position here by index, so there can be at most
	/// three circles.
	/// </summary>
	private Vector3[] startPosition = new Vector3[3];
    /// <summary>
    /// Counted up by AddEdgeContainer to give each new container its own angle.
    /// </summary>
    public int edgeContainersCount = 0;
    public Image tutor;
    /// <summary>
    /// Found in Start as the "Levels Row" child of the pause button's parent; shows the current
    /// streak.
    /// </summary>
    private RectTransform streak;
    /// <summary>
    /// Captured in Start and restored by RestartLevel, so a restart brings back the level's initial
    /// layer arrangement.
    /// </summary>
    private int selectedLayerOnStart;
    /// <summary>
    /// Chooses which of the two animations the two-circle SetLayers plays.
    /// </summary>
    private bool previousActionWasUp;
    /// <summary>
    /// The player's local position at load; LevelComplite tweens the player back to it.
    /// </summary>
    private Vector2 startPlayerPosition;

    public int selectedLayer
    {
        get
        {
            return _selectedLayer;
        }
        set
        {
            // Every assignment through the property starts the SelectLayer tweens; code that must
            // not animate writes _selectedLayer directly.
            _selectedLayer = value;
            SelectLayer(_selectedLayer);
        }
    }

	// Use this for initialization
	void Start () {
        // Time.timeScale carries over between scene loads, and PauseGame sets it to 0, including
        // just before an ad and before a level change, so it is reset here.
        Time.timeScale = 1;
        streak = pauseButton.parent.FindChild("Levels Row").GetComponent<RectTransform>();
        streak.GetComponent<Text>().text = "Current level streak: " + GameParams.currentRow;
        // A streak of 0 puts the label straight at y -40; any other streak places it at 40 and
        // slides it to -40 over 1 s.
        if (GameParams.currentRow == 0)
        {
            streak.anchoredPosition = new Vector2(streak.anchoredPosition.x, -40);
        }
        else
        {
            streak.anchoredPosition = new Vector2(streak.anchoredPosition.x, 40);
            streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, -40), 1);
         }

        startPlayerPosition = player.transform.localPosition;
        // Child 0 (it has a SpriteRenderer, an Animator and a CollectablesScript) is drawn in
        // foreheadLayer at order 50 during the intro.
        transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "foreheadLayer";
		transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 50;
		GetComponent<AudioSource> ().clip = StartLevelSound;
		GetComponent<AudioSource> ().Play ();
		transform.GetChild(0).GetComponent<Animator>().SetTrigger("DestroyCollectable");

		selectedLayerOnStart = selectedLayer;
        Time.timeScale = 1;

        // Holds the player still while the intro plays: no rotation, no collisions, and kinematic
        // so physics does not move it.
        player.rotationSpeed = 0;
        player.playerCollider.enabled = false;
        player.playerBody.isKinematic = true;
        // Each circle jumps to z 120 and tweens back to its stored position over 1.5 s; only
        // circle 0's tween carries the continuation, so it runs once.
        for (int i = 0; i < circles.Length; i++)
		{
            circles[i].rotationSpeed = 0;
            startPosition[i] = circles[i].transform.localPosition;
            circles[i].transform.localPosition = new Vector3(0,0,120);
			if (i != 0) {
				circles [i].transform.DOLocalMove (startPosition [i], 1.5f);
			}
			else
			{
				circles[i].transform.DOLocalMove (startPosition [i], 1.5f).OnComplete (()=>
				{
					// The tutorial shows in scene 1 when the streak divides by 30. A streak of 0
					// qualifies, as does 30; a streak of 7 takes the else branch.
					if (Application.loadedLevel == 1 && GameParams.currentRow % 30 == 0)
					{
						// In this branch the player's physics is turned on when it arrives, not in
						// StartLevel; StartLevel's check then finds the collider already enabled.
						player.transform.DOLocalMove( new Vector2(0,-2.87f), 1).OnComplete (()=>
						{
							player.playerBody.isKinematic = false;
							player.playerCollider.enabled = true;
						});

						Sequence mySequence = DOTween.Sequence ();
                        tutor.gameObject.SetActive(true);
						player.GetComponent<Animator> ().SetTrigger ("Live");
						playerDead = false;
						// Clears the switch block at once, so layers can change during the
						// tutorial even though the circles do not rotate until StartLevel.
						levelStartAnimationPlay = false;
						// The sequence fades in for 0.5 s, holds 10 s and fades out for 0.5 s,
						// ending at 11 s. The callback at 11 s hides the tutor and places the
						// edges. The colour targets use the tutor's RGB as read when the sequence
						// is built.
						mySequence.Append (tutor.DOColor (new Color(tutor.color.r,tutor.color.g,tutor.color.b,1), .5f));
						mySequence.AppendInterval (10);
						mySequence.Append (tutor.DOColor (new Color(tutor.color.r,tutor.color.g,tutor.color.b,0), .5f));
						mySequence.InsertCallback(11,()=>
						{
                            tutor.gameObject.SetActive(false);
							PlaceEdges ();
						});
					}
					else
					{
						// Without the tutorial, the edges fly in while the player drops over 1 s,
						// and StartLevel follows about 1 s later, when the edges finish rotating.
						transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "Player";
                        PlaceEdges ();
						player.transform.DOLocalMove (new Vector2(0,-2.87f), 1);
					}
				});
			}
		}
	}

	/// <summary>
	/// Moves each edge collectable into its matching container and copies the container's physics
	/// layer. It tweens position and rotation to zero over 1 s and sets scale to 0.5 immediately.
	/// Only edge 0's rotation completion calls StartLevel, so one call of this method starts the
	/// level once.
	/// </summary>
	public void PlaceEdges()
	{
		for (int i = 0; i < 4; i++)
		{
			EdgesCollectables [i].gameObject.layer = EdgesLevelContainers [i].gameObject.layer;
			EdgesCollectables [i].transform.SetParent (EdgesLevelContainers [i]);
			EdgesCollectables [i].transform.DOLocalMove (Vector3.zero, 1);
			if (i == 0)
			{
				EdgesCollectables [i].transform.DOLocalRotate (Vector3.zero, 1).OnComplete (StartLevel);
			}
			else
			{
				EdgesCollectables [i].transform.DOLocalRotate (Vector3.zero, 1);
			}
			EdgesCollectables [i].transform.localScale = new Vector3 (0.5f, 0.5f, 1);
		}
	}

	public void StartLevel()
	{
		// Turns on player physics only if the tutorial's arrival has not already done so.
		if (!player.playerCollider.enabled) {
			player.playerCollider.enabled = true;
			player.playerBody.isKinematic = false;
		}
		for (int i = 0; i < circles.Length; i++)
		{
			circles[i].rotationSpeed = 60;
		}
		player.rotationSpeed = 350;
		// Clears the death and intro flags that LayersUp and LayersDown check, which reopens input
		// after a restart.
		playerDead = false;
		levelStartAnimationPlay = false;
	}
		
	// Update is called once per frame
	void Update () 
	{
		// Time.time is scaled, so the 0.5 s cooldown does not count down while the game is paused.
		if (Time.time - lastTimeSwitch > 0.5f)
		{
			layerCanBeSwitched = true;
		}
		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			LayersDown ();
		}
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			LayersUp ();
		}
		if (Input.GetKeyDown(KeyCode.R))
		{
			// Reloads the current scene by name; the new scene's Start resets the time scale.
			Application.LoadLevel (Application.loadedLevelName);
		}
		
		if (Input.GetKeyDown(KeyCode.E) || Input.GetKeyDown(KeyCode.Escape))
		{
			PauseGame ();
		}
	}
		
	/// <summary>
	/// Makes the circle the playable one by setting position 1, enabling every collider and putting
	/// all its transforms, the root included, on physics layer 9.
	/// </summary>
	public void SetLayerSelect(CircleContoller layer)
	{
		layer.position = 1;
		foreach (var selectedTransform in layer.GetComponentsInChildren<Transform>()) {
            if (selectedTransform.GetComponent<Collider2D>())
			{
                selectedTransform.GetComponent<Collider2D>().enabled = true;
			}
            selectedTransform.gameObject.layer = 9;
		}
        UnfreezePlayer();
	}

	/// <summary>
	/// Sets position 0 and puts the circle on physics layer 10 with its colliders off. The
	/// three-circle SetLayers reads position to decide whether a circle must wrap around.
	/// </summary>
	public void SetLayerBehind(CircleContoller layer)
	{
        layer.position = 0;
		foreach (var behindTransform in layer.GetComponentsInChildren<Transform>()) {
			if (behindTransform.GetComponent<Collider2D>()) {
				behindTransform.GetComponent<Collider2D> ().enabled = false;
			}
            behindTransform.gameObject.layer = 10;
        }
	}

	/// <summary>
	/// Sets position 2 and puts the circle on physics layer 11 with its colliders off.
	/// </summary>
	public void SetLayerForehead(CircleContoller layer)
	{
        layer.position = 2;
		foreach (var foreheadTransform in layer.GetComponentsInChildren<Transform>()) {
			if (foreheadTransform.GetComponent<Collider2D>()) {
				foreheadTransform.GetComponent<Collider2D> ().enabled = false;
			}
            foreheadTransform.gameObject.layer = 11;
		}
	}

	void FreezePlayer ()
	{
		// Runs as the OnStart of the selected circle's tween and reads selectedLayer, which by
		// then already holds the new index; it draws that circle in selectedLayer while on layer
		// 13.
		SetLayerNotInteractable (circles [selectedLayer], 1);
	}

	void UnfreezePlayer ()
	{
	}

	/// <summary>
	/// Puts every transform of the circle on physics layer 13 during a transition and picks the
	/// sorting layer by index: 0 gives backLayer, 1 gives selectedLayer and 2 gives foreheadLayer.
	/// Any other index leaves sorting unchanged, and colliders are not touched.
	/// </summary>
	public void SetLayerNotInteractable (CircleContoller layer, int index)
	{
		foreach (var notInteractableTransform in layer.GetComponentsInChildren<Transform>()) {
			notInteractableTransform.gameObject.layer = 13;
			if (notInteractableTransform.GetComponent<SpriteRenderer>()) {
				if (index == 0)
				{
					notInteractableTransform.GetComponent<SpriteRenderer>().sortingLayerName = "backLayer";
				}
				if (index == 1)
				{
					notInteractableTransform.GetComponent<SpriteRenderer>().sortingLayerName = "selectedLayer";
				}
				if (index == 2)
				{
					notInteractableTransform.GetComponent<SpriteRenderer>().sortingLayerName = "foreheadLayer";
				}
			}
		}
	}

	public void GameOver()
	{
        // Death ends the streak, so it drops to 0 before the label is refreshed.
        GameParams.currentRow = 0;
        GooglePlayGames.PlayGamesPlatform.Instance.Events.IncrementEvent("EVENT_ID_GAME_OVER", 1);
        streak.GetComponent<Text>().text = "Current level streak: " + GameParams.currentRow;
        GetComponent<AudioSource>().clip = deathAudio;
		// Lowers the volume for the death sound; RestartLevel sets it back to 1 when the restart
		// finishes.
		GetComponent<AudioSource>().volume = 0.8f;
		GetComponent<AudioSource> ().Play ();
		player.GetComponent<Animator> ().SetTrigger ("Death");
		player.playerCollider.enabled = false;
		// Blocks layer switching until StartLevel clears it after the restart.
		playerDead = true;
		RestartLevel();
	}

	public void LevelComplite()
	{
		MainGameController.instance.endLevelSound.Play ();
		// Stores the highest completed scene index; it only ever increases.
		if (SPlayerPrefs.GetInt ("levelsComplite", 0) < Application.loadedLevel) {
            SPlayerPrefs.SetInt ("levelsComplite", Application.loadedLevel);
            SPlayerPrefs.Save();
            if (Social.localUser.authenticated)
            {
                MainGameController.instance.AutoSave();
            }
            // The all-levels achievement is reported when the loaded scene index equals levelCount
            // - 2.
            if (Application.loadedLevel == Application.levelCount - 2)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_ALL_LEVELS", 100.0, (bool success) => {
					if (!success)
					{
						Debug.Log ("Achivment error");
					}
                });
            }
		}
        // The streak rises on every completion, but the saved "Row" best, the leaderboard and the
        // achievements are updated only when this streak beats the stored best.
        GameParams.currentRow++;
        streak.GetComponent<Text>().text = "Current level streak: " + GameParams.currentRow;
        if (GameParams.currentRow > SPlayerPrefs.GetInt("Row",0)) {
            SPlayerPrefs.SetInt ("Row", GameParams.currentRow);
            SPlayerPrefs.Save();
            Social.ReportScore(GameParams.currentRow,"LEADERBOARD_ID_STREAK", (bool success) => {
            });
            // These checks sit inside the new-best block, so a streak of exactly 5, 15 or 30
            // reports its achievement only if it is also a record.
            if (GameParams.currentRow == 5)
            {
                Social.ReportProgress("ACHIEVEMENT_ID_STREAK_5", 100.0, (bool success) => {
					if (!success)
					{
						Debug.Log ("Achivment error");
					}
                });
            }
            if (GameParams.currentRow == 15)
            {
				Social.ReportProgress("ACHIEVEMENT_ID_STREAK_15", 100.0, (bool success) => {
					if (!success)
					{
						Debug.Log ("Achivment error");
					}
				});
            }
            if (GameParams.currentRow == 30)
            {
				Social.ReportProgress("ACHIEVEMENT_ID_STREAK_30", 100.0, (bool success) => {
					if (!success)
					{
						Debug.Log ("Achivment error");
					}
				});
            }
            if (GameParams.currentRow == 30)
            {
				Social.ReportProgress("ACHIEVEMENT_ID_STREAK_30_EXTRA", 100.0, (bool success) => {
					if (!success)
					{
						Debug.Log ("Achivment error");
					}
				});
            }
            if (Social.localUser.authenticated)
            {
                MainGameController.instance.AutoSave();
            }
        }
		// Child 0 spawns its collectable and is drawn on top again for the outro.
		transform.GetChild (0).GetComponent<CollectablesScript> ().CreateCollectable ();
		transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "foreheadLayer";
		transform.GetChild(0).GetComponent<SpriteRenderer>().sortingOrder = 50;
		// Blocks layer switching for the rest of this scene.
		levelOver = true;
		player.GetComponent<Animator> ().SetTrigger ("Destroy");
		player.playerBody.isKinematic = true;
        // When loadedLevel + 2 equals levelCount, the streak label slides out and back in;
        // otherwise it only slides out.
        if (Application.levelCount == Application.loadedLevel + 2)
        {
            streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, 40), .5f).OnComplete(() =>
            {
                streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, -40), .5f);
            });
        }
        else
        {
            streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, 40), .5f);
        }

        player.transform.DOLocalMove(startPlayerPosition, 1);
        player.playerCollider.enabled = false;
		edgeCount = 0;
		for (int i = 0; i < circles.Length; i++)
		{
			circles[i].rotationSpeed = 0;
			if (i != 0) {
                // Uses world-space DOMove, unlike the local moves elsewhere, and sends each circle
                // to z 120 over 1 s.
                circles[i].transform.DOMove(new Vector3(0, 0, 120), 1);
			}
			else
			{
                circles[i].transform.DOMove(new Vector3(0, 0, 120), 1).OnComplete (()=>
				{
                    // An ad is shown only when no "no_ads" item is owned and either the streak
                    // divides by 3 or 180 real seconds have passed since the last ad. For example,
                    // with a streak of 4, the last ad at 100 s and now 250 s, 4 % 3 is 1 and 150 <
                    // 180, so there is no ad.
                    if ( StoreInventory.GetItemBalance("no_ads") ==0){ 
                        if (GameParams.currentRow % 3 == 0 || Time.realtimeSinceStartup - GameParams.lasttimeAdvShown >= 180 )
                        {
                            if (Appodeal.isLoaded(1))
                            {
                                // Pauses before the ad and records real time, which is unaffected
                                // by the time scale; the next scene's Start sets the time scale
                                // back to 1.
                                PauseGame ();
                                GameParams.lasttimeAdvShown = Time.realtimeSinceStartup;
                                Appodeal.show(1);
                            }
                        }
                    }
                    Application.LoadLevel (Application.loadedLevel + 1);
				});
			}
		}
	}

	/// <summary>
	/// With three circles, the chosen index is selected, the previous index wrapped is behind and
	/// the next wrapped is forehead. Index 0 gives 0, 2, 1 and index 2 gives 2, 1, 0. Otherwise
	/// index 1 selects 1 with 0 behind, and any other index selects 0 with 1 behind.
	/// </summary>
	public void SelectLayer(int index)
	{
		if (circles.Length == 3) {
			if (index == circles.Length - 1) {
				SetLayers (circles [index], circles [index - 1],circles [0]);
			} else if (index == 0) {
				SetLayers (circles [0], circles [circles.Length - 1],circles [1]);
			} else {
				SetLayers (circles [index], circles [index - 1],circles [index + 1]);
			}
		} else {
			if (index == 1) {
				SetLayers (circles [1], circles [0]);
			} else {
				SetLayers (circles [0], circles [1]);
			}
		}
	}

	public void SetLayers(CircleContoller selectCircle , CircleContoller behindCircle)
	{
        // Going up, the selected circle slides straight to z 0. The old circle heads for z -4,
        // jumps to z 30 at 0.1 s, then tweens to 9.74, reaching the back from the far side rather
        // than passing back through z 0.
        if (previousActionWasUp)
        {
            selectCircle.transform.DOLocalMove(Vector3.zero, .2f).OnStart(FreezePlayer).OnComplete(() =>
            {
                SetLayerSelect(selectCircle);
            });
            Sequence mySequenceBackDown = DOTween.Sequence();
            mySequenceBackDown.Append(behindCircle.transform.DOLocalMove(new Vector3(0, 0, -4), .1f));
            mySequenceBackDown.Append(behindCircle.transform.DOLocalMove(new Vector3(0, 0, 9.74f), .1f));
            mySequenceBackDown.InsertCallback(.1f, () =>
            {
                behindCircle.transform.localPosition = new Vector3(0, 0, 30f);
            });
            mySequenceBackDown.OnComplete(() =>
            {
                SetLayerBehind(behindCircle);
            });
            mySequenceBackDown.OnStart(() =>
            {
                SetLayerNotInteractable(behindCircle, 0);
            });
        }
        else
        {
            // Going down mirrors this: the behind circle slides straight to 9.74, while the
            // selected one heads for z 30, jumps to -4 at 0.1 s and comes to z 0.
            behindCircle.transform.DOLocalMove(new Vector3(0, 0, 9.74f), .2f).OnStart(() =>
            {
                SetLayerNotInteractable(behindCircle, 0);
            }).OnComplete(() =>
            {
                SetLayerBehind(behindCircle);

            });
            Sequence mySequenceSelectDown = DOTween.Sequence();
            mySequenceSelectDown.Append(selectCircle.transform.DOLocalMove(new Vector3(0, 0, 30), .1f));
            mySequenceSelectDown.Append(selectCircle.transform.DOLocalMove(Vector3.zero, .1f));
            mySequenceSelectDown.InsertCallback(.1f, () =>
            {
                selectCircle.transform.localPosition = new Vector3(0, 0, -4);
            });
            mySequenceSelectDown.OnComplete(() =>
            {
                SetLayerSelect(selectCircle);
            });
            mySequenceSelectDown.OnStart(() =>
            {
                SetLayerNotInteractable(selectCircle, 1);
            });
        }
	}

	/// <summary>
	/// The selected circle always slides straight to z 0. The other two move straight unless their
	/// role would make them cross the selected circle, in which case a two-part sequence with a
	/// jump at 0.1 s brings them in from the far side. The position values are read now, before the
	/// completion callbacks rewrite them.
	/// </summary>
	public void SetLayers(CircleContoller selectCircle , CircleContoller behindCircle , CircleContoller foreheadCircle)
	{
        selectCircle.transform.DOLocalMove(Vector3.zero, .2f).OnStart(FreezePlayer).OnComplete (()=>
		{
			SetLayerSelect(selectCircle);
		});
		// Only a circle leaving the forehead (position 2, at -3.6) must go from front to back: it
		// moves toward -9, jumps to z 30 and ends at 9.74.
		if (behindCircle.position != 2) {
			behindCircle.transform.DOLocalMove (new Vector3 (0, 0, 9.74f), .2f).OnStart (()=>
			{
				SetLayerNotInteractable(behindCircle,0);
			}).OnComplete (()=>
			{
				SetLayerBehind(behindCircle);
			});
		} else {
			Sequence mySequenceSelectDown = DOTween.Sequence ();
			mySequenceSelectDown.Append (behindCircle.transform.DOLocalMove (new Vector3 (0, 0, -9), .1f));
			mySequenceSelectDown.Append (behindCircle.transform.DOLocalMove (new Vector3 (0, 0, 9.74f), .1f));
			mySequenceSelectDown.InsertCallback (.1f,()=> {
				behindCircle.transform.localPosition = new Vector3(0,0,30f);
			});
			mySequenceSelectDown.OnComplete (()=>
			{
				SetLayerBehind(behindCircle);
			});
			mySequenceSelectDown.OnStart (()=>
			{
				SetLayerNotInteractable(behindCircle,0);
			});
		}
		// Only a circle leaving the back (position 0) must come to the front: it moves toward z
		// 30, jumps to -9 at 0.1 s and ends at -3.6. Its forehead layers are set at the start and
		// again at the jump.
		if (foreheadCircle.position != 0) {
			foreheadCircle.transform.DOLocalMove (new Vector3 (0, 0, -3.6f), .2f).OnStart (()=>
				{
					SetLayerNotInteractable(foreheadCircle,2);
				}).OnComplete (()=>
					{
						SetLayerForehead(foreheadCircle);
					});
		} else {
			Sequence mySequenceForeheadDown = DOTween.Sequence ();
			mySequenceForeheadDown.Append (foreheadCircle.transform.DOLocalMove (new Vector3 (0, 0, 30f), .1f));
			mySequenceForeheadDown.Append (foreheadCircle.transform.DOLocalMove (new Vector3 (0, 0, -3.6f), .1f));
			mySequenceForeheadDown.InsertCallback (.1f,()=> {
				foreheadCircle.transform.localPosition = new Vector3(0,0,-9f);
				SetLayerNotInteractable(foreheadCircle,2);
				SetLayerForehead(foreheadCircle);
			});
			mySequenceForeheadDown.OnStart (()=>
			{
				SetLayerForehead(foreheadCircle);
			});
		}
	}

	public void LayersDown()
	{
        
        // Every guard must pass: intro done, level not over, player alive, not paused, cooldown
        // elapsed and the player's own switch flags set.
        if (!levelStartAnimationPlay && !(levelOver) && !(playerDead) && !gamePaused &&  layerCanBeSwitched && player.canSitchDown && player.canSwitch)
        {
         	GetComponent<AudioSource> ().clip = changeDownAudio;
			GetComponent<AudioSource> ().Play ();
			 previousActionWasUp = false;
                lastTimeSwitch = Time.time;
                layerCanBeSwitched = false;
                // Down advances the index and wraps from the last circle to 0; assigning through
                // the property starts the tweens.
                if (selectedLayer != circles.Length - 1)
                {
					selectedLayer++;
                }
                else
                {
					selectedLayer = 0;
                }
		}
	}

	public void LayersUp()
	{
        
        if (!levelStartAnimationPlay && !(levelOver) && !(playerDead) && !gamePaused && layerCanBeSwitched && player.canSwitchUp && player.canSwitch)
        {
        	GetComponent<AudioSource> ().clip = changeUpAudio;
			GetComponent<AudioSource> ().Play ();
			 previousActionWasUp = true;
            lastTimeSwitch = Time.time;
            layerCanBeSwitched = false;
            // Up lowers the index and wraps from 0 to the last circle.
            if (selectedLayer != 0)
            {
                selectedLayer--;
            }
            else
            {
                selectedLayer = circles.Length - 1;
            }
			
		}
	}

	public void RestartLevel()
	{
        // Blocks input again until PlaceEdges leads to StartLevel.
        levelStartAnimationPlay = true;
        player.playerCollider.enabled = false;
        player.playerBody.isKinematic = true;
        streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, 40), 1).OnComplete(() =>
        {
            streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, -40), 0.5f);
        });
			player.transform.DOLocalMove(new Vector2(0,-2.5f),1);
        edgeCount = 0;
        // Sends each edge back to its own parent and re-enables its collider so it can be
        // collected again.
        foreach (var item in EdgesCollectables)
        {
            item.ReturnToParrent();
            item.colCol.enabled = true;
        }
        for (int i = 0; i < circles.Length; i++)
        {
            circles[i].rotationSpeed = 0;
            // Each circle moves to z 15 in 0.5 s, gets the starting layers instantly at 0.5 s,
            // then returns to its start position by 1 s while its rotation resets over the whole
            // second. SelectLayerNoScale writes the field directly, so no layer tweens fire.
            Sequence mySequenceRestart = DOTween.Sequence();
            mySequenceRestart.Append(circles[i].transform.DOLocalMove(new Vector3(0, 0, 15), .5f));
            mySequenceRestart.InsertCallback(.5f, () => {
                SelectLayerNoScale(selectedLayerOnStart);
            });
            mySequenceRestart.Append(circles[i].transform.DOLocalMove(startPosition[i], .5f));
            mySequenceRestart.Insert(0, circles[i].transform.DOLocalRotate(Vector3.zero, 1f));
            // This handler is attached to every circle's sequence, so it runs once per circle.
            mySequenceRestart.OnComplete(() =>
            {
                PlaceEdges();
                GetComponent<AudioSource>().volume = 1;
                player.transform.DOLocalMove(new Vector2(0, -2.87f), .9f);
            });
        }
	}

	public void PauseGame()
	{
		if (!gamePaused)
		{
			gamePaused = true;
			// A time scale of 0 freezes gameplay; SetUpdate(true) runs these tweens on unscaled
			// time so the buttons still move. Pausing slides pause to y 60, play and menu to 70
			// and the streak to 40; resuming returns them to -17, -50, -50 and -40.
			Time.timeScale = 0;
			pauseButton.DOAnchorPos (new Vector2 (pauseButton.anchoredPosition.x, 60), .5f).SetUpdate (true);
			playButton.DOAnchorPos (new Vector2 (playButton.anchoredPosition.x, 70), .5f).SetUpdate (true);
			menuButton.DOAnchorPos (new Vector2 (menuButton.anchoredPosition.x, 70), .5f).SetUpdate (true);
			streak.DOAnchorPos(new Vector2 (streak.anchoredPosition.x, 40), .5f).SetUpdate (true);
		} else 
		{
			gamePaused = false;
			Time.timeScale = 1;
			pauseButton.DOAnchorPos (new Vector2 (pauseButton.anchoredPosition.x, -17), .5f).SetUpdate (true);
			playButton.DOAnchorPos (new Vector2 (playButton.anchoredPosition.x, -50), .5f).SetUpdate (true);
			menuButton.DOAnchorPos (new Vector2 (menuButton.anchoredPosition.x, -50), .5f).SetUpdate (true);
			streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, -40), 0.5f).SetUpdate(true);
		}
	}

    /// <summary>
    /// Uses the same index-to-role mapping as SelectLayer but writes _selectedLayer directly and
    /// applies the layers at once; with two circles the forehead slot is null.
    /// </summary>
    public void SelectLayerNoScale (int index)
    {
        _selectedLayer = index;
        if (circles.Length == 3)
        {
            if (index == circles.Length - 1)
            {
                SelectLayersNoScale(circles[index], circles[index - 1], circles[0]);
            }
            else if (index == 0)
            {
                SelectLayersNoScale(circles[0], circles[circles.Length - 1], circles[1]);
            }
            else
            {
                SelectLayersNoScale(circles[index], circles[index - 1], circles[index + 1]);
            }
        }
        else
        {
            if (index == 1)
            {
                SelectLayersNoScale(circles[1], circles[0], null);
            }
            else
            {
                SelectLayersNoScale(circles[0], circles[1], null);
            }
        }
    }

    void SelectLayersNoScale(CircleContoller circle1 , CircleContoller circle2 , CircleContoller circle3)
    {
        // Order matters: SetLayerNotInteractable chooses the sorting layer and sets physics layer
        // 13, then the role method replaces it with 9, 10 or 11 and sets the colliders.
        SetLayerNotInteractable(circle1, 1);
        SetLayerSelect(circle1);
        SetLayerNotInteractable(circle2, 0);
        SetLayerBehind(circle2);
        if (circle3 != null)
        {
            SetLayerNotInteractable(circle3, 2);
            SetLayerForehead(circle3);
        }
    }

	public void SelectLayerInEditor(int index)
	{
		if (circles.Length == 3) {
			if (index == circles.Length - 1) {
				SelectLayersInEditor(circles[index], circles[index - 1],circles[0]);
			} else if (index == 0) {
				SelectLayersInEditor(circles [0], circles[circles.Length - 1],circles[1]);
			} else {
				SelectLayersInEditor(circles[index], circles[index - 1],circles[index + 1]);
			}
		} else {
			if (index == 1) {
				SelectLayersInEditor (circles [1], circles [0], null);
			} else {
				SelectLayersInEditor (circles [0], circles [1], null);
			}
		}	
	}

	/// <summary>
	/// Places circles instantly at the same depths the tweens target (0, 9.74 and -3.6) and sets
	/// layer, collider and sorting in one pass without changing the position fields.
	/// </summary>
	public void SelectLayersInEditor(CircleContoller circle1 , CircleContoller circle2 , CircleContoller circle3)
	{
		circle1.transform.localPosition = Vector3.zero;
		circle2.transform.localPosition = new Vector3(0,0,9.74f);
		SetLayerSelectEd(circle1.transform);
		SetLayerBehindEd(circle2.transform);
		if (circle3 != null) {
			SetLayerForeheadEd(circle3.transform);
			circle3.transform.localPosition = new Vector3(0,0,-3.6f);
		}
	}

	public void LayersDownEditor()
	{
		// Same wraparound as LayersDown, but it writes the field, so nothing animates.
		if (_selectedLayer != circles.Length -1) {
			_selectedLayer ++;
		} else 
		{
			_selectedLayer = 0;
		}
		SelectLayerInEditor (_selectedLayer);
	}

	public void LayersUpEditor()
	{
		if (_selectedLayer != 0) {
			_selectedLayer --;
		} else 
		{
			_selectedLayer = circles.Length - 1;
		}
		SelectLayerInEditor (_selectedLayer);
	}

	public void AddSpike()
	{
		// Parents the new object to the selected circle, zeroes its local z so it lies in the
		// circle's plane and reapplies the circle's colour.
		GameObject spike = Instantiate (Spike);
		spike.transform.SetParent (circles [_selectedLayer].transform);
		spike.transform.localPosition = new Vector3 (spike.transform.localPosition.x, spike.transform.localPosition.y, 0);
		circles [_selectedLayer].ApplyColor ();
	}

	public void AddSpikes()
	{
		GameObject spike = Instantiate (Spikes);
		spike.transform.SetParent (circles [_selectedLayer].transform);
		spike.transform.localPosition = new Vector3 (spike.transform.localPosition.x, spike.transform.localPosition.y, 0);
		circles [_selectedLayer].ApplyColor ();
	}

	public void AddPlatform()
	{
		GameObject platform = Instantiate (Platform);
		platform.transform.SetParent (circles [_selectedLayer].transform);
		platform.transform.localPosition = new Vector3 (platform.transform.localPosition.x, platform.transform.localPosition.y, 0);
		circles [_selectedLayer].ApplyColor ();
	}

	public void AddEdgeContainer()
	{
		GameObject edgeContainer = Instantiate (EdgeContainer);
		edgeContainer.transform.SetParent (circles [_selectedLayer].transform);
		// Sets a world rotation of 360 - 90 × count: the first container gets 270, the second 180,
		// the third 90 and the fourth 0.
		edgeContainersCount++;
		edgeContainer.transform.eulerAngles = new Vector3 (0, 0, 360-(90 * edgeContainersCount));
		edgeContainer.transform.localPosition = new Vector3 (edgeContainer.transform.localPosition.x, edgeContainer.transform.localPosition.y, 0);
	}

	public void SetLayerSelectEd(Transform layer)
	{
		foreach (var selectedTransform in layer.GetComponentsInChildren<Transform>()) {
			selectedTransform.gameObject.layer = 9;
			if (selectedTransform.GetComponent<Collider2D> ()) {
				selectedTransform.GetComponent<Collider2D> ().enabled = true;
			}
			if (selectedTransform.GetComponent<SpriteRenderer> ()) {
				selectedTransform.GetComponent<SpriteRenderer> ().sortingLayerName = "selectedLayer";
			}
		}
	}

	public void SetLayerBehindEd(Transform layer)
	{
		foreach (var behindTransform in layer.GetComponentsInChildren<Transform>()) {
			behindTransform.gameObject.layer = 10;
			if (behindTransform.GetComponent<Collider2D> ()) {
				behindTransform.GetComponent<Collider2D> ().enabled = false;
			}
			if (behindTransform.GetComponent<SpriteRenderer> ()) {
				behindTransform.GetComponent<SpriteRenderer> ().sortingLayerName = "backLayer";
			}
		}
	}

	public void SetLayerForeheadEd(Transform layer)
	{
		foreach (var foreheadTransform in layer.GetComponentsInChildren<Transform>()) {
			foreheadTransform.gameObject.layer = 11;
			if (foreheadTransform.GetComponent<Collider2D> ()) {
				foreheadTransform.GetComponent<Collider2D> ().enabled = false;
			}
			if (foreheadTransform.GetComponent<SpriteRenderer> ()) {
				foreheadTransform.GetComponent<SpriteRenderer> ().sortingLayerName = "foreheadLayer";
			}
		}
	}

    public void BackToMenu()
    {
        // Restores normal time, since the DOMove tweens below do not use unscaled time and would
        // not run while paused.
        Time.timeScale = 1;
        transform.GetChild(0).GetComponent<CollectablesScript>().CreateCollectable();
        transform.GetChild(0).GetComponent<SpriteRenderer>().sortingLayerName = "foreheadLayer";
        foreach (var item in EdgesCollectables)
        {
            item.ReturnToParrent();
            item.colCol.enabled = true;
        }
        streak.DOAnchorPos(new Vector2(streak.anchoredPosition.x, -40), 1);
        playButton.DOAnchorPos(new Vector2(playButton.anchoredPosition.x, -50), .5f);
        menuButton.DOAnchorPos(new Vector2(menuButton.anchoredPosition.x, -50), .5f);
        // Blocks layer input; every circle's tween completion loads scene 0, so the load call runs
        // once per circle.
        levelOver = true;
        player.gameObject.SetActive(false);
        for (int i = 0; i < circles.Length; i++)
        {
            circles[i].rotationSpeed = 0;
            circles[i].transform.DOMove(new Vector3(0, 0, 120), 1).OnComplete(() =>
            {
                Application.LoadLevel(0);

            });
        }
    }
}
