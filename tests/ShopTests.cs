/*
 * Tests both ship-buying screens of the PlayerSelect scene: the ST_ShopManager product list and
 * the PlayerSelectCanvas ship buttons. OpenShop fills the ship table, sets the gem total and the
 * equipped id, then loads the scene and runs one frame. Press invokes a button without running a
 * frame, so states that last less than a frame, such as the loading overlay, can be checked. Store
 * answers are faked through UM_InAppPurchaseManager and BillingManager, and ad results through
 * Advertisement.result. PlayerPrefs keys show what is saved between sessions.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

public class ShopTests : GameTest
{
	/// <summary>The gate's ships (the third replaced by an in-app ship of that id), then the player-select scene.</summary>
	static ST_ShopManager OpenShop(int gems, int equip = 0, int inapp = 2)
	{
		Ships();
		if (inapp != 2)
		{
			// The third ship in the table is swapped for an in-app ship with the given id, built
			// from a tab-separated row.
			SpaceShipTable.spaceShipDatas.Remove(2);
			SpaceShipTable.spaceShipDatas.Add(inapp, Ship(inapp + "\tStar\tinapp\t0"));
		}
		GameVariables.playerHighestGemScore = gems;
		SpaceShipTable.equipSpaceShipID = equip;
		Engine.LoadScene("PlayerSelect");
		// One frame runs so the shop has built its product objects before tests read mProducts.
		Engine.Step();
		return ST_ShopManager.Instance;
	}

	/// <summary>Presses a button without running the frame, so what shows before the answer can be seen.</summary>
	static void Press(string name)
	{
		Program.Clickable().First(b => b.name == name).onClick.Invoke();
	}

	static string Scene()
	{
		return SceneManager.GetActiveScene().name;
	}

	static ST_ProductObject Product(int i)
	{
		return ST_ShopManager.Instance.shopScrollView.mProducts[i];
	}

	[Fact]
	public void TheShopListsSellsEquipsRewardsAnAdAndGoesBack()
	{
		GameVariables.playerHighestGemScore = 25;
		OpenGame();
		Engine.Run(1.5f);
		Click("Shop");
		Engine.Run(0.6f);
		ST_ShopManager shop = ST_ShopManager.Instance;
		// Names are rich text. For example "<b>Scout</b>" splits on '>' and '<' into "", "b",
		// "Scout", …, so element 2 is the plain name.
		Assert.Equal(new[] { "Scout", "Comet", "Nova" }, shop.shopScrollView.mProducts.Select(p => p.nameText.text.Split('>', '<')[2]));
		// With 25 gems, ship 1 cannot be bought yet, so Buy is off and the gem icon is grey.
		Click("Product2");
		Assert.False(CanClick("Buy"));
		Assert.True(shop.grayDiaObj.activeSelf);
		// A finished ad adds 5 gems and starts a 10-minute wait.
		Click("AD");
		Assert.Equal(30, GameVariables.playerHighestGemScore);
		Assert.False(CanClick("AD"));
		Assert.Equal("9:59", shop.adDelayText.text);
		Click("Product2");
		// Buying spends all 30 gems, which is the ship's price.
		Click("Buy");
		Assert.Equal(0, GameVariables.playerHighestGemScore);
		Click("Equip");
		Assert.True(Product(1).equipObj.activeSelf);
		Click("Product3");
		Engine.heard.Clear();
		// With no store product loaded, Buy on the in-app ship neither buys it nor plays the buy
		// sound.
		Click("Buy");
		Assert.False(SpaceShipTable.selectSpaceShip.IsBuy);
		Assert.DoesNotContain("btn_buy", Engine.heard);
		// Restore is only offered on iPhone.
		Assert.False(CanClick("Restore"));
		Click("ShopBack");
		Engine.Run(0.6f);
		Assert.Equal("Game", Scene());
		Assert.Equal(1, SpaceShipTable.equipSpaceShipID);
	}

	[Fact]
	public void SelectEquipAndOwnershipAreSavedAndAnUnboughtInAppShipFallsBackToShipZero()
	{
		// The saved flag already owns ship 1. The requested equip of the unbought in-app ship 2
		// falls back to ship 0, and 0 is saved.
		PlayerPrefs.SetInt("isBuy_product_1", 1);
		OpenShop(0, 2);
		Assert.Equal(0, PlayerPrefs.GetInt("equipSpaceShip", -1));
		Assert.True(Product(0).equipObj.activeSelf);
		// The price of an owned ship is hidden.
		Assert.False(Product(1).priceObj.activeSelf);
		Click("Product2");
		Assert.Equal(1, PlayerPrefs.GetInt("selectSpaceShip"));
		Click("Equip");
		Assert.Equal(1, PlayerPrefs.GetInt("equipSpaceShip"));
	}

	[Fact]
	public void TheShipCanvasSellsAShipForGemsAndGoesBack()
	{
		OpenShop(50);
		PlayerSelectCanvas canvas = Find<PlayerSelectCanvas>();
		Assert.Equal("unlock", canvas.buttonLockImages[0].sprite.name);
		Assert.Equal("lock", canvas.buttonLockImages[1].sprite.name);
		Assert.Equal("ship_0", canvas.currentShip.sprite.name);
		// 50 gems exactly covers ship 1 on the canvas, leaving x0.
		Click("NonDefaultPlayer1");
		Assert.Equal("Purchase Complete!", canvas.windowText.text);
		Assert.Equal("- 50", canvas.minusPriceText.text);
		Assert.Equal("x0", canvas.playerSelectSceneGemText.text);
		Assert.Equal("unlock", canvas.buttonLockImages[1].sprite.name);
		Assert.Equal("Owned", canvas.playerPurchaseButtons[1].GetComponentInChildren<UnityEngine.UI.Text>().text);
		Assert.Equal("ship_1", canvas.currentShip.sprite.name);
		Click("ClosePanel");
		// Closing the window fades its canvas group out to alpha 0.
		Assert.Equal(0f, canvas.cGroup.alpha);
		Click("Back");
		Assert.Equal("Game", Scene());
	}

	[Fact]
	public void BuyingInTheStoreShowsTheLoadingOverlayUntilTheAnswerAndPricesComeFromTheStore()
	{
		// The store product has to exist before LoadStore, so its price shows in the list and in
		// the detail.
		UM_InAppPurchaseManager.AddProduct("product_2", 1.99f, "USD");
		BillingManager.LoadStore();
		ST_ShopManager shop = OpenShop(0);
		Assert.Contains("USD 1.99", Product(2).priceText.text);
		Click("Product3");
		Assert.Contains("USD 1.99", shop.priceText.text);
		// Press is used rather than Click so the overlay can be seen before the frame in which the
		// store answers.
		Press("Buy");
		Assert.True(Loading.isEnable);
		Engine.Step();
		Assert.False(Loading.isEnable);
		// After the answer, the overlay shrinks out and its object is removed.
		Engine.Run(0.3f);
		Assert.Null(Find<Loading>());
	}

	[Fact]
	public void TheShopAndTheGameSwitchThroughTheFaderAndWorkAfterwards()
	{
		GameVariables.playerHighestGemScore = 7;
		OpenGame();
		Engine.Run(1.5f);
		Click("Shop");
		CanvasGroup fader = FaderReferenceSetup.ourFaderReference.faderCanvasGroup;
		// The fader blocks input for the whole switch: the old scene stays until about 0.2 s, the
		// new one is up by 0.4 s, and the fade ends by 0.7 s.
		Assert.True(fader.blocksRaycasts);
		Engine.Run(0.2f);
		Assert.Equal("Game", Scene());
		Assert.True(fader.alpha > 0.5f);
		Engine.Run(0.2f);
		Assert.Equal("PlayerSelect", Scene());
		Engine.Run(0.3f);
		Assert.Equal(0f, fader.alpha);
		Assert.False(fader.blocksRaycasts);
		Assert.Equal("x7", UIManager.Instance.gemText.text);
		Click("Product2");
		Assert.Equal(1, SpaceShipTable.selectSpaceShipID);
		Click("ShopBack");
		Engine.Run(2f);
		Assert.Equal("Game", Scene());
		Click("Play");
		Assert.NotNull(Find<TutorialCanvas>());
	}

	[Fact]
	public void TheShopRefusesShipsThePlayerCannotHave()
	{
		ST_ShopManager shop = OpenShop(29);
		Click("Product2");
		// Calling the handlers directly gets past the disabled buttons. Even so, 29 gems cannot
		// buy the 30-gem ship, and an unbought ship cannot be equipped.
		shop.OnClickBuyButton();
		Assert.Equal(29, GameVariables.playerHighestGemScore);
		Assert.False(SpaceShipTable.selectSpaceShip.IsBuy);
		shop.OnClickEquipButton();
		Assert.Equal(0, SpaceShipTable.equipSpaceShipID);
	}

	[Fact]
	public void OnlyAFinishedAdRewardsAndItsWaitCountsDownToItsEnd()
	{
		// A skipped ad gives no gems and starts no wait.
		Advertisement.result = ShowResult.Skipped;
		OpenShop(0);
		Click("AD");
		Assert.Equal(0, GameVariables.playerHighestGemScore);
		Assert.True(CanClick("AD"));
		// ShowADTime holds the last ad's time as yyyyMMddHHmmss. Setting it 598 seconds back
		// leaves 2 seconds of the 600-second wait, shown as "0:0x".
		PlayerPrefs.SetString("ShowADTime", DateTime.Now.AddSeconds(2 - 600).ToString("yyyyMMddHHmmss"));
		ST_ShopManager shop = OpenShop(0);
		Assert.False(CanClick("AD"));
		Assert.StartsWith("0:", shop.adDelayText.text);
		// The wait is measured on the wall clock, so real time has to pass.
		Thread.Sleep(2100);
		Engine.Run(1.1f);
		Assert.True(CanClick("AD"));
		Assert.False(shop.adDelayText.gameObject.activeSelf);
	}

	[Fact]
	public void RestoreRefreshesTheShopOnIPhoneAndDoesNothingElsewhere()
	{
		BillingManager.LoadStore();
		ST_ShopManager shop = OpenShop(0, 0, 5);
		// On other platforms Restore does nothing and never shows the overlay.
		shop.OnClickRestoreButton();
		Assert.False(Loading.isEnable);
		Application.platform = RuntimePlatform.IPhonePlayer;
		OpenShop(0, 0, 5);
		// The store now reports product_5 as bought. Restore shows the overlay, and after the
		// answer the ship's price is hidden.
		UM_InAppPurchaseManager.Client.MarkPurchased("product_5");
		Assert.True(Product(2).priceObj.activeSelf);
		Press("Restore");
		Assert.True(Loading.isEnable);
		Engine.Step();
		Assert.False(Loading.isEnable);
		Assert.False(Product(2).priceObj.activeSelf);
	}

	[Fact]
	public void AnInAppShipBoughtInTheStoreStaysEquippedAndIsSaved()
	{
		BillingManager.LoadStore();
		// Because the store already reports product_3 as bought, equipping ship 3 holds, and both
		// the selection and the owned flag are saved.
		UM_InAppPurchaseManager.Client.MarkPurchased("product_3");
		OpenShop(0, 3, 3);
		Assert.Equal(3, SpaceShipTable.equipSpaceShip.id);
		Assert.Equal(3, PlayerPrefs.GetInt("selectSpaceShip"));
		Assert.True(CanClick("Equip"));
		Assert.Equal(1, PlayerPrefs.GetInt("isBuy_product_3"));
	}

	[Fact]
	public void TheShipCanvasRefusesWithoutGemsAndSelectsOwnedShipsFree()
	{
		// This flag makes ship 2 owned on the canvas. With 99 gems, ship 3 is refused and the gem
		// total is left unchanged.
		PlayerPrefs.SetInt("p2Unlocked", 1);
		OpenShop(99);
		PlayerSelectCanvas canvas = Find<PlayerSelectCanvas>();
		Click("NonDefaultPlayer3");
		Assert.Equal("Insufficient Gems, Sorry.", canvas.windowText.text);
		Assert.Contains("no money for it son", log);
		Assert.Equal("lock", canvas.buttonLockImages[3].sprite.name);
		Assert.Equal("ship_0", canvas.currentShip.sprite.name);
		Click("NonDefaultPlayer2");
		Assert.Equal("Already Purchased - Selected!", canvas.windowText.text);
		Assert.Equal("ship_2", canvas.currentShip.sprite.name);
		Click("Default_Player");
		Assert.Equal("ship_0", canvas.currentShip.sprite.name);
		Assert.Equal(99, GameVariables.playerHighestGemScore);
	}

	[Fact]
	public void BillingWarnsOfAnUnknownProductAndDoesNothingWhenNotConnected()
	{
		// IsConnected is set through reflection to simulate a lost store connection.
		typeof(UM_BillingClient).GetProperty("IsConnected").SetValue(UM_InAppPurchaseManager.Client, false);
		OpenShop(0, 0, 4);
		Click("Product3");
		Assert.Contains("Warning: SKU : product_4 NULL", log);
		Assert.False(CanClick("Buy"));
		bool answered = false;
		// While not connected, BuyItem never calls back, shows no overlay and logs no purchase.
		BillingManager.BuyItem("product_4", (ok, id) => answered = true);
		Engine.Step();
		Assert.False(answered);
		Assert.Null(Find<Loading>());
		Assert.DoesNotContain(log, l => l.StartsWith("UM_InAppPurchaseManager.Purchase"));
		BillingManager.LoadStore();
	}
}
