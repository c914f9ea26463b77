// The game's scenes as Unity would hold them, built in code: 0 the menu, 1 a level with two circles, 2 a level with
// three circles, 3 the end screen. Art and sounds are blank placeholders.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
	public static void Register()
	{
		// Clearing first lets Register run again without duplicates; the order of the adds fixes
		// the indices that Application.LoadLevel(int) takes, with the menu at 0, where
		// PlayerLoop.Boot starts.
		PlayerLoop.scenes.Clear();
		PlayerLoop.scenes.Add(("Menu", Menu));
		// Both levels come from one builder and differ only in their number of circles.
		PlayerLoop.scenes.Add(("Level1", () => Level(2)));
		PlayerLoop.scenes.Add(("Level2", () => Level(3)));
		PlayerLoop.scenes.Add(("End", End));
	}

	/// <summary>
	/// Parenting with worldPositionStays false and then setting localPosition makes x and y
	/// relative to the parent; a null parent gives a root object, and at the next scene load every
	/// object whose root is not marked persistent is destroyed.
	/// </summary>
	static GameObject Make(string name, Transform parent, float x, float y, params Type[] types)
	{
		var g = new GameObject(name, types);
		g.transform.SetParent(parent, false);
		g.transform.localPosition = new Vector3(x, y, 0);
		return g;
	}

	static RectTransform Ui(string name, Transform parent, float x, float y, params Type[] types) =>
		(RectTransform)Make(name, parent, x, y, types.Append(typeof(RectTransform)).ToArray()).transform;

	static RectTransform Label(string name, Transform parent, float x, float y, string text)
	{
		var label = Ui(name, parent, x, y, typeof(Text));
		label.GetComponent<Text>().text = text;
		return label;
	}

	static RectTransform Button(string name, Transform parent, float x, float y, UnityAction onClick, params Type[] types)
	{
		// Extra types are added ahead of Image and Button; a null onClick leaves the button
		// without a listener, as the level buttons below get theirs afterwards.
		var button = Ui(name, parent, x, y, types.Concat(new[] { typeof(Image), typeof(Button) }).ToArray());
		if (onClick != null)
			button.GetComponent<Button>().onClick.AddListener(onClick);
		return button;
	}

	/// <summary>
	/// A clip carries only its name, which the host's show command prints.
	/// </summary>
	static AudioClip Clip(string name) => new AudioClip { name = name };

	static void Menu()
	{
		var controller = Make("MainGameController", null, 0, 0, typeof(MainGameController)).GetComponent<MainGameController>();
		controller.music = Make("Music", controller.transform, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
		controller.endLevelSound = Make("EndLevelSound", controller.transform, 0, 0, typeof(AudioSource)).GetComponent<AudioSource>();
		Make("FPS", null, 0, 0, typeof(FPSDisplay));

		var menu = Make("Menu", null, 0, 0, typeof(AudioSource), typeof(MenuScipts)).GetComponent<MenuScipts>();
		menu.menuUpSound = Clip("menuUp");
		menu.menuDownSound = Clip("menuDown");
		menu.clickSound = Clip("click");
		menu.numbersOfActs = 2;
		// Two acts of one level each, matching the two act holders that the loop below builds with
		// one level button each.
		menu.levelsPerActs = new[] { 1, 1 };
		var canvas = Ui("Canvas", null, 0, 0);
		menu.startScreen = Ui("StartScreen", canvas, 0, 0);
		menu.label = Label("Label", menu.startScreen, 0, 400, "Edges");
		menu.rowLabel = Label("RowLabel", menu.startScreen, 0, -400, "");
		menu.buttons = Ui("Buttons", menu.startScreen, 0, -400);
		Button("Play", menu.buttons, 0, 0, menu.PlayButtonPress);
		Button("Settings", menu.buttons, 0, 0, menu.SettingsButtonPress);
		// Sound and NoAds start inactive, so the host cannot click them while they stay that way.
		menu.soundButton = Button("Sound", menu.buttons, 0, 0, menu.onSoundPress, typeof(Animator));
		menu.noAdsButton = Button("NoAds", menu.buttons, 0, 0, menu.onADSPress);
		menu.soundButton.gameObject.SetActive(false);
		menu.noAdsButton.gameObject.SetActive(false);

		menu.edge = Button("Edge", canvas, 0, 0, menu.ShowAbout);
		Label("AboutTitle", menu.edge, 0, 30, "Edges");
		Label("AboutText", menu.edge, 0, -30, "Run, jump and switch circles to collect the four edges");
		menu.emptyEdge = Ui("EmptyEdge", canvas, 0, 72);
		menu.emptyEdge.gameObject.SetActive(false);
		menu.Colletcables = Make("Collectables", null, 0, 0, typeof(Animator)).transform;
		Make("Core", menu.Colletcables, 0, 0);

		menu.levelScreen = Ui("LevelScreen", canvas, 0, 0);
		// Ui only sets x and y, so the depth of 500 is set afterwards.
		menu.levelScreen.localPosition = new Vector3(0, 0, 500);
		menu.levelScreen.gameObject.SetActive(false);
		Button("Back", menu.levelScreen, 0, -300, menu.BackToTitle);
		menu.UpButton = Button("Up", menu.levelScreen, 0, 300, menu.SwitchTabsUp);
		menu.DownButton = Button("Down", menu.levelScreen, 0, -200, menu.SwitchTabDown);
		menu.UpButton.gameObject.SetActive(false);
		menu.DownButton.gameObject.SetActive(false);
		menu.TabsContainer = Ui("Tabs", menu.levelScreen, 0, 0);
		menu.BluredTabContainer = Ui("BluredTabs", canvas, 0, 0);
		menu.BluredTabContainer.gameObject.SetActive(false);
		menu.ActsHolder = new Transform[2];
		menu.bluredActsHolder = new Transform[2];
		for (int act = 1; act <= 2; act++)
		{
			// Each act holder is named "Act - n" and holds a button named "1", so a host path such
			// as "Act - 2/1" picks one act's button; it can't be clicked while its holder or the
			// level screen is inactive.
			menu.ActsHolder[act - 1] = Ui("Act - " + act, menu.TabsContainer, 0, 0);
			menu.ActsHolder[act - 1].gameObject.SetActive(false);
			menu.bluredActsHolder[act - 1] = Ui("Blured - " + act, menu.BluredTabContainer, 0, 0);
			var level = Button("1", menu.ActsHolder[act - 1], 0, 0, null, typeof(MenuButtonScript));
			level.GetComponent<MenuButtonScript>().menuScript = menu;
			// Level buttons start locked: not interactable, with a half-transparent image and a
			// grey number.
			level.GetComponent<Button>().interactable = false;
			level.GetComponent<Image>().color = new Color(1, 1, 1, 0.5f);
			Label("Number", level, 0, 0, "1").GetComponent<Text>().color = new Color(0.5f, 0.5f, 0.5f, 1);
			// level is declared inside the loop body, so each listener captures its own button.
			level.GetComponent<Button>().onClick.AddListener(() => menu.LoadLevel(level));
		}
	}

	static void Level(int count)
	{
		var level = Make("Level", null, 0, 0, typeof(AudioSource), typeof(LevelController)).GetComponent<LevelController>();
		level.changeUpAudio = Clip("up");
		level.changeDownAudio = Clip("down");
		level.deathAudio = Clip("death");
		level.StartLevelSound = Clip("start");
		level.EndLevelSound = Clip("end");

		// The collectable sits at z 5 and keeps its four edges under its EdgeHolder child.
		var core = Make("Collectable", level.transform, 0, 0, typeof(SpriteRenderer), typeof(Animator), typeof(Collider2D), typeof(CollectablesScript)).GetComponent<CollectablesScript>();
		core.transform.localPosition = new Vector3(0, 0, 5);
		core.collectableCollider = core.GetComponent<Collider2D>();
		core.edgeContainer = Make("EdgeHolder", core.transform, 0, 0).transform;

		level.circles = new CircleContoller[count];
		for (int i = 0; i < count; i++)
		{
			var circle = Make("Circle" + (i + 1), level.transform, 0, 0, typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D), typeof(CircleContoller)).GetComponent<CircleContoller>();
			// Kinematic circles are skipped by Physics2D.Step, so they don't fall; their ring
			// colliders of radius 3 keep non-kinematic bodies inside.
			circle.GetComponent<Rigidbody2D>().isKinematic = true;
			circle.GetComponent<Collider2D>().radius = 3;
			circle.GetComponent<Collider2D>().ring = true;
			// Rotation alternates by index: Circle1 and Circle3 backwards, Circle2 forward; the
			// red part of the colour is 0.2, 0.4 or 0.6.
			circle.circleRortation = i % 2 == 0 ? CircleContoller.CircleRortations.backwards : CircleContoller.CircleRortations.forward;
			circle.color = new Color(0.2f * (i + 1), 0.5f, 1, 1);
			level.circles[i] = circle;
		}
		// Four points on a circle of radius 3: top, right, bottom and left.
		float[] x = { 0, 3, 0, -3 }, y = { 3, 0, -3, 0 };
		level.EdgesCollectables = new CollectableEdge[4];
		for (int i = 0; i < 4; i++)
		{
			// Container i goes on circle i % count: with two circles, Container1 and Container3 go
			// on Circle1 and the others on Circle2; with three, Container1 and Container4 share
			// Circle1.
			level.EdgesLevelContainers[i] = Make("Container" + (i + 1), level.circles[i % count].transform, x[i], y[i]).transform;
			var edge = Make("Edge" + (i + 1), core.edgeContainer, 0, 0, typeof(AudioSource), typeof(Collider2D), typeof(SpriteRenderer), typeof(CollectableEdge)).GetComponent<CollectableEdge>();
			edge.parent = core.edgeContainer;
			edge.colCol = edge.GetComponent<Collider2D>();
			edge.sprite = edge.GetComponent<SpriteRenderer>();
			level.EdgesCollectables[i] = edge;
		}

		// The player starts at (0, 2.5) on layer 8; with a collider radius of 0.13 its edge lies
		// 2.63 from the centre, inside the rings of radius 3, so no ring pushes it back at the
		// start.
		var player = Make("Player", level.transform, 0, 2.5f, typeof(Rigidbody2D), typeof(Collider2D), typeof(Animator), typeof(AudioSource), typeof(Character)).GetComponent<Character>();
		player.gameObject.layer = 8;
		player.levelContoller = level;
		player.playerBody = player.GetComponent<Rigidbody2D>();
		player.playerCollider = player.GetComponent<Collider2D>();
		player.playerCollider.radius = 0.13f;
		player.graundCheck = Make("GroundCheck", player.transform, 0, -0.2f).transform;
		// Only layer 9 counts as ground: the mask 1 << 9 is 512, and OverlapCircle tests it
		// against 1 << layer of each collider.
		player.whatIsGround.value = 1 << 9;
		Make("BehindCheck", player.transform, 0, 0, typeof(Collider2D), typeof(LayerCheck)).GetComponent<LayerCheck>().player = player;
		Make("ForeheadCheck", player.transform, 0, 0, typeof(Collider2D), typeof(LayerCheck)).GetComponent<LayerCheck>().player = player;
		level.player = player;

		var circle1 = level.circles[0].transform;
		// These hazards are children of Circle1, placed in its local coordinates: the spike at (3,
		// 0.5), the trigger at (-3, 0.5), the glass box at (0, 2.5), over the player's start.
		Make("Spike", circle1, 3, 0.5f, typeof(SpriteRenderer), typeof(Collider2D));
		Make("PlatformTrigger", circle1, -3, 0.5f, typeof(Collider2D));
		Make("GlassBox", circle1, 0, 2.5f, typeof(SpriteRenderer), typeof(Collider2D), typeof(GlassWithHolesScript)).GetComponent<GlassWithHolesScript>().player = player;

		var canvas = Ui("UI", null, 0, 0);
		level.pauseButton = Button("Pause", canvas, 0, -17, level.PauseGame);
		level.playButton = Button("Play", canvas, -60, -50, level.PauseGame);
		level.menuButton = Button("Menu", canvas, 60, -50, level.BackToMenu);
		Label("Levels Row", canvas, 0, -40, "");
		level.tutor = Ui("Tutorial", canvas, 0, 0, typeof(Image)).GetComponent<Image>();
		level.tutor.color = new Color(1, 1, 1, 0);
		level.tutor.gameObject.SetActive(false);

		var prefabs = Make("Prefabs", null, 0, 0).transform;
		// The inactive Prefabs root keeps its templates out of Behaviours, physics and Find
		// without includeInactive, while Instantiate copies keep each template's own active flag
		// and get no parent, so the copies start active.
		prefabs.gameObject.SetActive(false);
		level.Spike = Make("Spike", prefabs, 0, 3, typeof(SpriteRenderer), typeof(Collider2D));
		level.Spikes = Make("Spikes", prefabs, 0, -3, typeof(SpriteRenderer), typeof(Collider2D));
		level.Platform = Make("Platform", prefabs, 0, 2, typeof(SpriteRenderer), typeof(Collider2D));
		level.EdgeContainer = Make("EdgeContainer", prefabs, 0, 3);

		// All fields are set before any Awake, since Load calls Awake only after the builder
		// returns.
		level._selectedLayer = 0;
		level.SelectLayerInEditor(0);
	}

	static void End()
	{
		var end = Make("End", null, 0, 0, typeof(EndGameScript)).GetComponent<EndGameScript>();
		var canvas = Ui("Canvas", null, 0, 0);
		end.collectables = Ui("Collectables", canvas, 0, 0);
		Make("Core", end.collectables, 0, 0);
		end.winLabel = Label("WinLabel", canvas, 0, 345, "All levels done!");
		end.againLabel = Label("AgainLabel", canvas, 0, -300, "Play again?");
		end.rowLabel = Label("RowLabel", canvas, 0, -25, "Level streak:");
		// Confirm and Cancel sit 500 to either side and call the end script's handlers.
		end.confirmButton = Button("Confirm", canvas, 500, -130, end.onConfirm);
		end.cancelButton = Button("Cancel", canvas, -500, -130, end.onCancel);
	}
}
