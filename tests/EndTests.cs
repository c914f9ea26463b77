/*
 * Checks the end screen, scene 3, which after about two seconds shows the current streak: Confirm
 * then loads scene 1 and Cancel loads the menu. Also checks the frame-rate display, which sets the
 * target frame rate to 60 and draws one label.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

public class EndTests
{
	[Theory]
	[InlineData("Confirm", 1)]
	[InlineData("Cancel", 0)]
	public void EndScreenShowsTheStreakAndLoadsLevel1OrTheMenu(string button, int scene)
	{
		Start();
		GameParams.currentRow = 7;
		Application.LoadLevel(3);
		Run("wait 2.1");
		Assert.Equal("Level streak: 7", Of<Text>("RowLabel").text);
		Assert.Equal(25, At("RowLabel").y);
		Run("click " + button, "wait 1.1");
		Assert.Equal(scene, Application.loadedLevel);
	}

	[Fact]
	public void FpsDisplaySetsTheFrameRateAndDrawsTheFramesPerSecond()
	{
		Application.targetFrameRate = -1;
		Start();
		Assert.Equal(60, Application.targetFrameRate);
		Run("wait 1");
		Assert.Equal(new[] { "50" }, GUI.labels);
	}
}
