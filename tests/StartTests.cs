/*
 * Checks what happens at startup: the looping music starts on load, and Play becomes clickable
 * between 0.9 and 1.5 seconds in.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void TheMenuAppearsAboutASecondAfterTheSceneLoadsWithTheMusicPlaying()
	{
		OpenGame();
		Assert.Contains("main_bgm", Engine.heard);
		Assert.True(SoundManager.instance.bgmSource.isPlaying);
		Engine.Run(0.9f);
		Assert.False(CanClick("Play"));
		Engine.Run(0.6f);
		Assert.True(CanClick("Play"));
		Assert.Equal(1f, UIManager.Instance.gamePanel.alpha);
	}
}
