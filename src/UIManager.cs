/*
 * Drives the Game scene's title, game and game-over panels: Start shows the saved gem total and
 * hooks up the Play, Restart and Shop buttons. Play always spawns the tutorial canvas, and only
 * when the showedTut pref is 1 does it hide the title and start the game itself. Restart reloads
 * the Game scene and Shop switches scene, both through ScreenFaderSingleton's fade. FadePanel
 * flips a panel between shown and hidden, keeping input off until a fade-in ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIManager : Singleton<UIManager>
{
	public CanvasGroup titlePanel;
	public CanvasGroup gamePanel;
	public CanvasGroup gameOverPanel;
	public Text gemText;
	public Button playButton;
	public Button restartButton;
	public Button shopButton;
	public float fadeTime = 0.3f;

	void Awake()
	{
		applicationIsQuitting = false;
	}

	void Start()
	{
		SetGemScore();

		if (playButton != null)
		{
			playButton.onClick.AddListener(PlayButtonPressed);
		}
		if (restartButton != null)
		{
			restartButton.onClick.AddListener(RestartButtonPressed);
		}
		if (shopButton != null)
		{
			shopButton.onClick.AddListener(ShopButtonPressed);
		}
	}

	public void SetGemScore()
	{
		gemText.text = "x" + GameVariables.playerHighestGemScore;
	}

	public void PlayButtonClickedSound()
	{
		SoundManager.instance.PlayUISound(SoundManager.SoundType.SFX, SoundManager.SFXName.btn_main.ToString(), false);
	}

	void PlayButtonPressed()
	{
		PlayButtonClickedSound();
		bool showedTut = PlayerPrefs.GetInt("showedTut") == 1;
		GameObject tutorial = Instantiate(GameVariables.tutorialCanvasPrefab);
		tutorial.GetComponent<TutorialCanvas>().CallForTutorialCanvas();
		if (showedTut)
		{
			FadeTitlePanel();
			GameController.Instance.StartGame();
		}
	}

	void RestartButtonPressed()
	{
		PlayButtonClickedSound();
		ScreenFaderSingleton.Instance.FadeAndLoadScene("Game");
	}

	void ShopButtonPressed()
	{
		PlayButtonClickedSound();
		ScreenFaderSingleton.Instance.FadeAndLoadPlayerSelectScene();
	}

	public void FadeTitlePanel()
	{
		StartCoroutine(FadePanel(titlePanel));
	}

	public void FadeGamePanel()
	{
		StartCoroutine(FadePanel(gamePanel));
	}

	public void FadeGameOverPanel()
	{
		StartCoroutine(FadePanel(gameOverPanel));
	}

	IEnumerator FadePanel(CanvasGroup panel)
	{
		// An alpha of exactly 0 fades in; any other alpha, even mid-fade, fades out.
		bool show = panel.alpha == 0f;
		panel.interactable = false;
		panel.blocksRaycasts = false;

		yield return ScreenFaderSingleton.Fade(panel, show ? 1f : 0f, fadeTime);
		panel.interactable = show;
		panel.blocksRaycasts = show;
	}
}
