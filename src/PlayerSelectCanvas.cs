/*
 * Runs a ship select screen where each button either selects an already unlocked ship or buys it
 * with gems. Ownership is stored as PlayerPrefs keys of the form p{index}Unlocked, checked only
 * for presence, and the chosen index is saved as selectedPlayer. A click is routed by the clicked
 * object's name into CheckPlayerFunds, which opens a shared result panel through the CanvasGroup
 * and then refreshes lock icons, gem text and the preview sprite. Arrays indexed by ship number
 * (prices, buttons, lock images, ship sprites) must line up.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayerSelectCanvas : MonoBehaviour {

	/// <summary>
	/// Indexed in parallel with playerPurchaseButtons, and it must be at least as long, since Start
	/// reads playerPrices[i] for every button.
	/// </summary>
	public int[] playerPrices;
	public Button[] playerPurchaseButtons;

	public Button closePanelButton;
	public Button backButton;

	public Text windowText;
	public Text minusPriceText;
	public Image purchaseWindowGemIcon;
	/// <summary>
	/// Index into allPossibleShips for the preview; it keeps its previous value when no
	/// selectedPlayer key is saved.
	/// </summary>
	public int purchasedShip;
	public CanvasGroup cGroup;

	public Image[] buttonLockImages;
	public Sprite lockSprite;
	public Sprite unlockSprite;

	public SpriteRenderer currentShip;
	public SpriteRenderer[] allPossibleShips;

	public Text playerSelectSceneGemText;

	// Use this for initialization
	void Start () 
	{
		SetGemText();

		// Ship 0 is always owned, so its key is written before the lock icons are drawn.
		PlayerPrefs.SetInt("p0Unlocked", 1);

		cGroup = GetComponentInChildren<CanvasGroup>();

		for (int i = 0; i < playerPurchaseButtons.Length; i++) 
		{
			playerPurchaseButtons[i].onClick.AddListener(CheckIfPlayerButton);
			Text t = playerPurchaseButtons[i].GetComponentInChildren<Text>();
			// The price label is written first; UpdateLockIconsAndText then overwrites it with
			// Owned for unlocked ships, so this order matters.
			t.text = playerPrices[i].ToString();
		}

		UpdateLockIconsAndText();

		closePanelButton.onClick.AddListener(ClosePanel);
		backButton.onClick.AddListener(BackMethod);

		UpdateShipIcon();
	}

	public void SetGemText()
	{
		// Shows the current gem count, e.g. 12 gems gives x12.
		playerSelectSceneGemText.text = "x" + GameVariables.playerHighestGemScore;

		UIManager.Instance.SetGemScore();
	}

	public void UpdateShipIcon()
	{
		if (PlayerPrefs.HasKey("selectedPlayer"))
		{
			purchasedShip = PlayerPrefs.GetInt("selectedPlayer");
		}

		currentShip.sprite = allPossibleShips[purchasedShip].sprite;
	}

	public void CheckIfPlayerButton()
	{
		if (UnityEngine.EventSystems.EventSystem.current.isActiveAndEnabled == true)
		{
			// The clicked button is identified by its GameObject name, so button names must match
			// the case labels in CheckPlayerFunds.
			string name = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject.name;

			CheckPlayerFunds(name);
		}
	}

	/// <summary>
	/// Selects an already owned ship, saves the choice and opens the panel with no price line or
	/// gem icon.
	/// </summary>
	public void ShowPurchaseWindowWithDifferentMessage(int selected)
	{
		GameVariables.selectedPlayer = selected;
		PlayerPrefs.SetInt("selectedPlayer", GameVariables.selectedPlayer);

		windowText.text = "Already Purchased - Selected!";
		minusPriceText.text =  string.Empty;
		purchaseWindowGemIcon.enabled = false;

		// Making the group visible, interactable and raycast-blocking is how the result panel
		// opens; ClosePanel reverses all three.
		if (cGroup != null)
		{
			cGroup.interactable = true;
			cGroup.blocksRaycasts = true;
			cGroup.alpha = 1f;
		}

		UpdateShipIcon();
	}

	public void ShowInsuffiecentFundsWindow()
	{
		windowText.text = "Insufficient Gems, Sorry.";
		minusPriceText.text =  string.Empty;
		purchaseWindowGemIcon.enabled = false;

		if (cGroup != null)
		{
			cGroup.interactable = true;
			cGroup.blocksRaycasts = true;
			cGroup.alpha = 1f;
		}
	}

	public void CheckPlayerFunds(string name)
	{
		// Each case maps a button name to a ship index: if the unlock key exists the ship is just
		// selected, otherwise a purchase at that index's price is tried. Unknown names reach
		// default and do nothing.
		switch (name)
		{
		case ("Default_Player"):
			{
				if (PlayerPrefs.HasKey ("p0Unlocked")) {
					ShowPurchaseWindowWithDifferentMessage(0);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[0], 0);
				}
				break;
			}

		case ("NonDefaultPlayer1"):
			{
				if (PlayerPrefs.HasKey ("p1Unlocked")) {
					ShowPurchaseWindowWithDifferentMessage(1);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[1], 1);
				}
				break;
			}

		case ("NonDefaultPlayer2"):
			{
				if (PlayerPrefs.HasKey ("p2Unlocked")) {
					ShowPurchaseWindowWithDifferentMessage(2);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[2], 2);
				}
				break;
			}

		case ("NonDefaultPlayer3"):
			{
				if (PlayerPrefs.HasKey ("p3Unlocked")) {
					ShowPurchaseWindowWithDifferentMessage(3);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[3], 3);
				}
				break;
			}

		case ("NonDefaultPlayer4"):
			{
				if (PlayerPrefs.HasKey ("p4Unlocked")) {
					ShowPurchaseWindowWithDifferentMessage(4);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[4], 4);
				}
				break;
			}

		case ("NonDefaultPlayer5"):
			{
				if (PlayerPrefs.HasKey ("p5Unlocked") == true) {
					ShowPurchaseWindowWithDifferentMessage(5);
				}
				else 
				{
					PurchasePlayerBall(playerPrices[5], 5);
				}
				break;
			}


		default:
			{
				break;
			}
		}
	}

	public void BackMethod()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.PlayButtonClickedSound();
		}

		ScreenFaderSingleton.Instance.FadeAndLoadPlayerSelectScene();
	}

	public void ClosePanel()
	{
		if (cGroup != null)
		{
			cGroup.interactable = false;
			cGroup.blocksRaycasts = false;
			cGroup.alpha = 0;
		}
	}

	public void  UpdateLockIconsAndText()
	{
		for (int i = 0; i < buttonLockImages.Length; i++) 
		{
			// Only the presence of the key counts as unlocked; the stored value is never read.
			if (PlayerPrefs.HasKey("p" + i + "Unlocked"))
			{
				buttonLockImages[i].sprite = unlockSprite;
				playerPurchaseButtons[i].GetComponentInChildren<Text>().text = "Owned";
			}
			else
			{
				// Locked buttons keep the price text set in Start.
				buttonLockImages[i].sprite = lockSprite;
			}
		}
	}


	public void PurchasePlayerBall(int amt, int selected)
	{
		// A purchase needs gems at least equal to the price; e.g. 30 gems and a price of 25 leaves
		// 5, saved under highestGemScore.
		if (GameVariables.playerHighestGemScore >= amt)
		{
			windowText.text = "Purchase Complete!";
			purchaseWindowGemIcon.enabled = true;

			GameVariables.playerHighestGemScore -= amt;
			PlayerPrefs.SetInt("highestGemScore", GameVariables.playerHighestGemScore);

			GameVariables.selectedPlayer = selected;
			PlayerPrefs.SetInt ("selectedPlayer", GameVariables.selectedPlayer);

			// The unlock is written after the gem deduction and selection, then lock icons and gem
			// text are refreshed to match.
			PlayerPrefs.SetInt ("p" + selected + "Unlocked", 1);


			minusPriceText.text = "- " + amt;

			UpdateLockIconsAndText();
			SetGemText();

			if (cGroup != null)
			{
				cGroup.interactable = true;
				cGroup.blocksRaycasts = true;
				cGroup.alpha = 1f;
			}
		}
		else
		{
			Debug.Log("no money for it son");
			ShowInsuffiecentFundsWindow();
		}

		// Runs on both outcomes, so after a failed purchase the preview still shows the saved
		// selection.
		UpdateShipIcon();
	}
}
