/*
 * Drives the menu scene from Game.Start: the first-visit intro and title animation, act navigation
 * and the unlocking of level buttons in level select, and the streak reset on starting a level. It
 * also covers the settings buttons, the sound setting kept in PlayerPrefs, the no-ads purchase,
 * and the merge of the cloud save read at start. Most steps wait out an animation before
 * asserting.
 */
using System.Text;
using GooglePlayGames;
using Soomla.Store;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class MenuTests
{
	[Fact]
	public void IntroEdgeShowsOnTheFirstVisitAndTheTitleAnimatesIn()
	{
		// firstVisit sets showAbout, so the intro Edge shows. Clicking it swaps in EmptyEdge,
		// fades AboutText out and settles the title at y 130. The best-streak label is filled only
		// when a Row above 0 is stored.
		Start(row: 4, firstVisit: true);
		Run("wait 1");
		Assert.True(Active("Edge"));
		Assert.Equal(400, At("Label").y);
		Run("click Edge", "wait 5");
		Assert.False(Active("Edge"));
		Assert.True(Active("EmptyEdge"));
		Assert.Equal(0, Of<Text>("AboutText").color.a);
		Assert.Equal(130, At("Label").y);
		Assert.Equal("The best level streak: 4", Of<Text>("RowLabel").text);

		Start();
		Run("wait 1");
		Assert.False(Active("Edge"));
		Assert.Equal(130, At("Label").y);
		Assert.Equal("", Of<Text>("RowLabel").text);
	}

	[Fact]
	public void LevelSelectMovesBetweenActsAndEscapeGoesBackThenQuits()
	{
		// Act 1 starts clear and act 2 blurred, and Up and Down swap both the clear act and the
		// arrow offered. The first Escape closes the level screen and only the second quits.
		Start();
		Run("click Play", "wait 1.2");
		Assert.True(Active("Act - 1") && !Active("Blured - 1") && Active("Blured - 2") && !Active("Act - 2"));
		Assert.True(Active("Up") && !Active("Down"));
		Run("click Up", "wait 0.6");
		Assert.True(Active("Act - 2") && !Active("Blured - 2"));
		Assert.True(!Active("Up") && Active("Down"));
		Run("click Down", "wait 0.6");
		Assert.True(Active("Up") && !Active("Down") && !Active("Act - 2") && Active("Blured - 2"));
		Run("key Escape", "wait 1.1");
		Assert.False(Active("LevelScreen"));
		Assert.False(Application.quit);
		Run("key Escape");
		Assert.True(Application.quit);
	}

	[Fact]
	public void LevelButtonsUnlockByProgressCountedOverAllActs()
	{
		// With no level done, act 2's first button is off and half transparent, and clicking it
		// loads nothing. One completed level unlocks it, since progress counts across acts.
		Start();
		Run("click Play", "wait 1.2", "click Up", "wait 0.6");
		Assert.True(Of<Button>("Act - 1/1").interactable);
		Assert.False(Of<Button>("Act - 2/1").interactable);
		Assert.Equal(0.5f, Of<Image>("Act - 2/1").color.a);
		Run("click Act - 2/1", "wait 1.1");
		Assert.Equal(0, Application.loadedLevel);

		Start(levelsComplite: 1);
		Run("click Play", "wait 1.2", "click Up", "wait 0.6");
		Assert.True(Of<Button>("Act - 2/1").interactable);
		Assert.Equal(1, Of<Image>("Act - 2/1").color.a);
	}

	[Theory]
	[InlineData(5, 0)]
	[InlineData(30, 3)]
	public void StartingALevelLoadsItsSceneAndResetsTheStreakUnlessTheBestIsAMultipleOf30(int best, int streakAfter)
	{
		// A current streak of 3 drops to 0 when the best is 5 but is kept when the best is 30. The
		// change happens on the click, and the scene loads about a second later.
		Start(levelsComplite: 1, row: best);
		GameParams.currentRow = 3;
		Run("click Play", "wait 1.2", "click Up", "wait 0.6", "click Act - 2/1");
		Assert.Equal(streakAfter, GameParams.currentRow);
		Run("wait 1.1");
		Assert.Equal(2, Application.loadedLevel);
	}

	[Fact]
	public void SettingsOpenAndCloseTheSoundAndNoAdsButtons()
	{
		Start();
		Run("click Settings", "wait 0.5");
		Assert.True(Active("Sound") && Active("NoAds"));
		Run("click Settings", "wait 0.5");
		Assert.False(Active("Sound") || Active("NoAds"));
	}

	[Fact]
	public void SoundButtonMutesTheMusicAndTheNextStartReadsItBack()
	{
		Start();
		// Sound writes 0 to the "Sound" pref. Host.Start, unlike Game.Start, keeps the prefs, so
		// the new start reads that 0 back and keeps the music muted.
		Run("click Settings", "wait 0.5", "click Sound", "wait 0.1");
		Assert.True(Of<AudioSource>("Music").mute);
		Assert.Equal(0, PlayerPrefs.GetInt("Sound"));
		Assert.False(Of<Animator>("Sound").bools["Enable"]);

		Host.Start();
		Run("wait 0.1");
		Assert.False(MainGameController.instance.playMusic);
		Assert.True(Of<AudioSource>("Music").mute);
	}

	[Fact]
	public void NoAdsPurchaseIsAskedForButNeverPaid()
	{
		Start();
		string output = Output("click Settings", "wait 0.5", "click NoAds");
		Assert.Contains("purchase of no_ads did not complete", output);
		Assert.Equal(0, StoreInventory.GetItemBalance("no_ads"));
	}

	[Fact]
	public void CloudSaveOnlyRaisesLocalValuesAndRefreshesTheMenu()
	{
		// Cloud "1;7" against local 0 and 9 raises only levelsComplite to 1, since 7 is below the
		// best row 9. The menu's own count updates too, so act 2's first level unlocks without a
		// restart.
		Start(levelsComplite: 0, row: 9);
		PlayGamesPlatform.Instance.SavedGame.saves["save"] = Encoding.UTF8.GetBytes("1;7");
		Run("wait 0.2");
		Assert.True(GameParams.loggedIn);
		Assert.Equal(1, SPlayerPrefs.GetInt("levelsComplite", 0));
		Assert.Equal(9, SPlayerPrefs.GetInt("Row", 0));
		Assert.Equal(1, MenuScipts.instance.levelsComplite);
		Run("click Play", "wait 1.2", "click Up", "wait 0.6");
		Assert.True(Of<Button>("Act - 2/1").interactable);
	}
}
