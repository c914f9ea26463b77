using System.Linq;
using System.Text;
using AppodealAds.Unity.Api;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class LevelTests
{
	/// <summary>
	/// A selected circle sits at the given z (0 unless passed), is on layer 9 and has its collider
	/// on; other circles are checked at z 9.74 or -3.6 and layer 11.
	/// </summary>
	static void Selected(string circle, float z = 0)
	{
		Assert.Equal(z, At(circle).z);
		Assert.Equal(9, Get(circle).layer);
		Assert.True(Of<Collider2D>(circle).enabled);
	}

	[Fact]
	public void LevelStartsWithCirclesInEdgesPlacedAndThePlayerLanded()
	{
		var level = Level(2, streak: 2);
		Assert.Equal(9.74f, At("Circle3").z);
		Assert.Equal(-3.6f, At("Circle2").z);
		Assert.Equal("Container1", Get("Edge1").transform.parent.name);
		Assert.Equal(-2.87f, At("Player").y, 2);
		Assert.True(level.player.grounded);
		Assert.Equal(60, level.circles[0].rotationSpeed);
		Assert.Equal("Current level streak: 2", Of<Text>("Levels Row").text);
	}

	[Theory]
	[InlineData(1, 0, true)]
	[InlineData(1, 1, false)]
	[InlineData(2, 0, false)]
	public void TutorialShowsOnlyOnLevel1AtAStreakThatIsAMultipleOf30(int scene, int streak, bool shown)
	{
		Level(scene, streak);
		Assert.Equal(shown, Active("Tutorial"));
		Run("wait 11");
		Assert.False(Active("Tutorial"));
	}

	[Fact]
	public void GroundedPlayerJumpsOnSpaceOrTouchButNotInTheAirNorPaused()
	{
		// The second Space comes while airborne and is ignored, so plays stays 1. The touch jumps
		// again for 2. The Space sent between the two E presses (pause on, pause off) does
		// nothing, so plays stays 2 and the player is back on the ground.
		var level = Level(2);
		Run("key Space", "wait 0.2");
		Assert.True(At("Player").y > -2);
		Run("key Space", "wait 1.5");
		Assert.Equal(1, Of<AudioSource>("Player").plays);
		Run("touch", "wait 0.2");
		Assert.True(At("Player").y > -2);
		Run("wait 1.5", "key E", "key Space", "wait 0.2", "key E", "wait 0.2");
		Assert.Equal(2, Of<AudioSource>("Player").plays);
		Assert.True(level.player.grounded);
	}

	[Fact]
	public void UpAndDownSwitchTheSelectedCircleWrappingRound()
	{
		// In level 1, Down from Circle1 goes to Circle2 and a second Down wraps back to Circle1;
		// in level 2, Up from Circle1 wraps to Circle3.
		Level(1);
		Run("key DownArrow", "wait 0.6");
		Selected("Circle2");
		Assert.Equal(9.74f, At("Circle1").z);
		Assert.False(Of<Collider2D>("Circle1").enabled);
		Run("key DownArrow", "wait 0.6");
		Selected("Circle1");

		Level(2);
		Run("key UpArrow", "wait 0.6");
		Selected("Circle3");
		Assert.Equal(9.74f, At("Circle2").z);
		Assert.Equal(-3.6f, At("Circle1").z);
		Assert.Equal(11, Get("Circle1").layer);
	}

	[Fact]
	public void LayerSwitchWaitsHalfASecondAndNotWhilePausedBlockedOrInAGlass()
	{
		// A second Down only 0.2 s after the first is dropped, so selectedLayer is 1, not 2; a
		// Down between two E presses, while paused, is dropped too.
		var level = Level(2);
		Run("key DownArrow", "wait 0.2", "key DownArrow", "wait 0.4");
		Assert.Equal(1, level.selectedLayer);
		Run("key E", "key DownArrow", "key E", "wait 0.6");
		Assert.Equal(1, level.selectedLayer);

		level = Level(2);
		// A platform inside BehindCheck blocks Up but still lets Down through.
		Run("enter BehindCheck PlatformTrigger", "key UpArrow", "wait 0.6");
		Assert.Equal(0, level.selectedLayer);
		Run("key DownArrow", "wait 0.6");
		Assert.Equal(1, level.selectedLayer);

		level = Level(2);
		// A GlassBox at the forehead blocks the Down sent while it is there, even though it leaves
		// before the wait ends. A player inside a GlassBox cannot switch. After leaving, Up from 0
		// wraps to 2.
		Run("enter ForeheadCheck GlassBox", "key DownArrow", "wait 0.6", "exit ForeheadCheck GlassBox");
		Assert.Equal(0, level.selectedLayer);
		Run("enter GlassBox Player", "key UpArrow", "wait 0.6");
		Assert.Equal(0, level.selectedLayer);
		Run("exit GlassBox Player", "key UpArrow", "wait 0.6");
		Assert.Equal(2, level.selectedLayer);
	}

	[Fact]
	public void TouchingEdgesCollectsThemAndTheFourthCompletesTheLevel()
	{
		// Edges 1 and 3 are taken on the first circle and 2 and 4 after moving down. The fourth
		// saves levelsComplite 1 at once and loads scene 2 about a second later. The second run
		// shows a Collectable completing the level on its own.
		var level = Level(1, streak: 1);
		Run("enter Edge1 Player");
		Assert.False(Of<Collider2D>("Edge1").enabled);
		Assert.Equal("EdgeHolder", Get("Edge1").transform.parent.name);
		Assert.Equal(1, Of<AudioSource>("Edge1").plays);
		Run("enter Edge3 Player", "key DownArrow", "wait 0.6", "enter Edge2 Player", "enter Edge4 Player", "wait 0.1");
		Assert.Equal(1, SPlayerPrefs.GetInt("levelsComplite", 0));
		Run("wait 1.1");
		Assert.Equal(2, Application.loadedLevel);

		Level(1, streak: 1);
		Run("enter Collectable Player", "wait 1.2");
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void CompletingTheLastLevelSavesProgressReportsAndLoadsTheEndScreen()
	{
		// Finishing level 2 at streak 4 raises the streak to 5 and stores levels 2 and best row 5.
		// It reports all levels, the leaderboard and the streak-5 achievement in that order,
		// writes the cloud save "2;5", and shows no ad.
		Level(2, streak: 4);
		Run("enter Collectable Player", "wait 0.1");
		Assert.Equal(1, MainGameController.instance.endLevelSound.plays);
		Assert.Equal(2, SPlayerPrefs.GetInt("levelsComplite", 0));
		Assert.Equal(5, SPlayerPrefs.GetInt("Row", 0));
		Assert.Equal(new[] { "ACHIEVEMENT_ID_ALL_LEVELS 100", "LEADERBOARD_ID_STREAK 5", "ACHIEVEMENT_ID_STREAK_5 100" }, Social.reports);
		Assert.Equal("2;5", Encoding.UTF8.GetString(PlayGamesPlatform.Instance.SavedGame.saves["save"]));
		Run("wait 1.1");
		Assert.Equal(3, Application.loadedLevel);
		Assert.Equal(0, Appodeal.shown);
	}

	[Fact]
	public void BestStreakAndProgressOnlyRise()
	{
		// Local levels 2 and best row 10 are above what this run reaches (level 1, streak 5), so
		// neither changes and nothing is reported.
		Level(1, streak: 4, levelsComplite: 2);
		SPlayerPrefs.SetInt("Row", 10);
		Run("enter Collectable Player", "wait 0.1");
		Assert.Equal(5, GameParams.currentRow);
		Assert.Equal(10, SPlayerPrefs.GetInt("Row", 0));
		Assert.Equal(2, SPlayerPrefs.GetInt("levelsComplite", 0));
		Assert.Empty(Social.reports);
	}

	[Theory]
	[InlineData(2, 0, false, 1)]
	[InlineData(2, 0, true, 0)]
	[InlineData(1, 200, false, 1)]
	[InlineData(1, 0, false, 0)]
	public void AdShowsAtEveryThirdStreakOr180SecondsUnlessNoAdsIsOwned(int streak, float secondsSinceAd, bool noAds, int ads)
	{
		// From streak 2, finishing makes 3, so an ad shows unless no_ads is owned. From streak 1,
		// an ad shows only when 200 s have passed since the last one, more than 180, and not at 0
		// s.
		Level(1, streak);
		GameParams.lasttimeAdvShown = Time.realtimeSinceStartup - secondsSinceAd;
		// GiveItem adds to a static balance that Game.Start does not clear, so the finally takes
		// the item back even when the run throws.
		StoreInventory.GiveItem("no_ads", noAds ? 1 : 0);
		try
		{
			Run("enter Collectable Player", "wait 1.1");
		}
		finally
		{
			StoreInventory.GiveItem("no_ads", noAds ? -1 : 0);
		}
		Assert.Equal(ads, Appodeal.shown);
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void SpikeKillsThePlayerAndTheLevelRestarts()
	{
		// Death resets the streak to 0, counts one game-over event, plays the death clip and drops
		// the edge taken so far. After 2.5 s the restart puts Edge1 back in its container,
		// re-enables the player's collider and reselects Circle1.
		var level = Level(2, streak: 3);
		Run("enter Edge1 Player", "enter Spike Player");
		Assert.Equal(0, GameParams.currentRow);
		Assert.Equal(1u, PlayGamesPlatform.Instance.Events.counts["EVENT_ID_GAME_OVER"]);
		Assert.Equal("death", Of<AudioSource>("Level").clip.name);
		Assert.Contains("Death", Of<Animator>("Player").triggers);
		Assert.Equal(0, level.edgeCount);
		Run("wait 2.5");
		Assert.True(Of<Collider2D>("Edge1").enabled);
		Assert.Equal("Container1", Get("Edge1").transform.parent.name);
		Assert.True(level.player.playerCollider.enabled);
		Selected("Circle1");
	}

	[Fact]
	public void PausingStopsTimeAndSlidesTheButtonsOnUnscaledTime()
	{
		// Time stops, yet the pause buttons still reach y 60, so they must move on unscaled time.
		// The Up sent while paused is ignored, and Escape resumes with the buttons back at -17.
		var level = Level(2);
		Run("key E", "wait 0.6");
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(60, At("Pause").y);
		Run("key UpArrow", "key Escape", "wait 0.6");
		Assert.Equal(0, level.selectedLayer);
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(-17, At("Pause").y);
	}

	[Fact]
	public void RLoadsTheLevelAgain()
	{
		// R reloads at once: the loaded level stays 2 but the LevelController is a new object.
		var level = Level(2);
		Run("key R");
		Assert.Equal(2, Application.loadedLevel);
		Assert.NotSame(level, Of<LevelController>("Level"));
	}

	[Fact]
	public void BackToMenuBringsTheEdgesHomeAndLoadsTheMenu()
	{
		// Menu hides the player and returns Edge2 to EdgeHolder at once; the menu scene loads
		// about a second later.
		Level(2);
		Run("click Menu");
		Assert.False(Active("Player"));
		Assert.Equal("EdgeHolder", Get("Edge2").transform.parent.name);
		Run("wait 1.1");
		Assert.Equal(0, Application.loadedLevel);
	}

	[Fact]
	public void EditorCallsSetLayersAndAddPrefabsToTheSelectedCircle()
	{
		// LayersDownEditor selects Circle2 and sets the sorting layers. AddSpike tints its spike
		// with the circle's color, and two AddEdgeContainer calls give containers at 270 and 180
		// degrees.
		Level(2);
		Run("send Level LayersDownEditor");
		Selected("Circle2");
		Assert.Equal("selectedLayer", Of<SpriteRenderer>("Circle2").sortingLayerName);
		Assert.Equal("backLayer", Of<SpriteRenderer>("Circle1").sortingLayerName);
		Run("send Level AddSpike", "send Level AddEdgeContainer", "send Level AddEdgeContainer");
		var children = Get("Circle2").transform.GetComponentsInChildren<Transform>();
		var spike = children.First(c => c.name == "Spike(Clone)");
		Assert.Equal(Of<CircleContoller>("Circle2").color, spike.GetComponent<SpriteRenderer>().color);
		var containers = children.Where(c => c.name == "EdgeContainer(Clone)");
		Assert.Equal(new[] { 270f, 180f }, containers.Select(c => c.eulerAngles.z));
	}
}
