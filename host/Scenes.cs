// The host's stand-in for the Unity editor's content: the prefabs in Resources and the two scenes, built as the
// inspector would wire them. Art and sound are blank placeholders.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Spine.Unity;

public static class Scenes
{
	static bool s_registered;
	/// <summary>
	/// Prefabs the scene builders hand to scripts; only Register fills them, so it must run before
	/// any scene loads.
	/// </summary>
	static GameObject s_anchor;
	static GameObject s_gem;
	static GameObject s_pathMarker;
	static GameObject s_gibs;
	static GameObject s_particles;

	/// <summary>Registers the prefabs and both scene builders once.</summary>
	public static void Register()
	{
		// A second call returns at once, so prefabs and scenes are registered once per run.
		if (s_registered)
		{
			return;
		}
		s_registered = true;
		// Each prefab is built as an asset: its scripts get no messages, and only a copy made by
		// Instantiate wakes, with references inside the prefab pointed at the copy's own parts.
		Engine.Prefab("Sound/SoundManager", go =>
		{
			SoundManager sm = go.AddComponent<SoundManager>();
			sm.bgmSource = Make("BGM", go).AddComponent<AudioSource>();
			sm.soundSourcePool = Make("SoundSourcePool", go);
			// SoundObject is its own asset outside the manager's tree, so every copy of the
			// manager keeps the same soundObjPrefab.
			sm.soundObjPrefab = Engine.Prefab("SoundObject", o => o.AddComponent<SoundObject>().audioSource = o.AddComponent<AudioSource>());
		});
		Engine.Prefab("Loading", go => go.AddComponent<Loading>().loadingPanel = Make("LoadingPanel", go).transform);
		Engine.Prefab("FaderCanvas(DontDestroyOnLoad)", BuildFader);
		// The tutorial starts at alpha 0 with no input; GotIt calls GotItButtonPressed by name,
		// and since that call sits in the serialized list, each copy calls its own TutorialCanvas.
		Engine.Prefab("TutorialCanvas(Overlay(Highest))animated", go =>
		{
			TutorialCanvas tc = go.AddComponent<TutorialCanvas>();
			tc.tutorialCavas = go;
			tc.tutorialCanvasGroup = Group(go, false);
			Label(Make("TutorialText", go), "Hold near an anchor to swing around it, let go to fly on.");
			Press(Make("GotIt", go), tc, "GotItButtonPressed");
		});
		s_anchor = Engine.Prefab("Anchor", go =>
		{
			// Anchors are tagged AnchorPoint with a trigger of radius 1; the ship's detection area
			// of radius 8 meets one when their centres are at most 9 apart.
			go.tag = "AnchorPoint";
			go.AddComponent<Anchor>().anchorObj = go.AddComponent<SkeletonAnimation>();
			Trigger(go, 1f);
		});
		s_gem = Engine.Prefab("Gem", go =>
		{
			GemPickUp gem = go.AddComponent<GemPickUp>();
			gem.diaEffect = Make("DiaEffect", go).AddComponent<SkeletonAnimation>();
			// The effect's object is inactive until a script shows it.
			gem.diaEffect.gameObject.SetActive(false);
			gem.diaObject = Make("DiaModel", go);
			Trigger(go, 1f);
		});
		s_pathMarker = Engine.Prefab("PathMarker", go => go.AddComponent<SpriteRenderer>());
		s_gibs = Engine.Prefab("ShipGibs", go => { });
		s_particles = Engine.Prefab("DeathParticles", go => { });
		Engine.RegisterScene("Game", BuildGame);
		Engine.RegisterScene("PlayerSelect", BuildPlayerSelect);
	}

	/// <summary>
	/// The parent is set before the position, so x, y and z are local to the parent.
	/// </summary>
	static GameObject Make(string name, GameObject parent = null, float x = 0f, float y = 0f, float z = 0f)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// Hidden means alpha 0 with input off, which Program.Visible treats as neither seen nor
	/// pressable.
	/// </summary>
	static CanvasGroup Group(GameObject go, bool shown)
	{
		CanvasGroup g = go.AddComponent<CanvasGroup>();
		g.alpha = shown ? 1f : 0f;
		g.interactable = g.blocksRaycasts = shown;
		return g;
	}

	static Text Label(GameObject go, string text = "")
	{
		Text t = go.AddComponent<Text>();
		t.text = text;
		return t;
	}

	/// <summary>A button whose On Click list calls target.method, as set in the inspector.</summary>
	static Button Press(GameObject go, UnityEngine.Object target = null, string method = null)
	{
		Button b = go.AddComponent<Button>();
		if (target != null)
		{
			b.onClick.AddPersistentListener(target, method);
		}
		return b;
	}

	static SphereCollider Trigger(GameObject go, float radius)
	{
		SphereCollider c = go.AddComponent<SphereCollider>();
		c.radius = radius;
		c.isTrigger = true;
		return c;
	}

	/// <summary>
	/// One flag sets both axisOnlyFollowing and followY, and the offset is only vertical.
	/// </summary>
	static ObjectFollow Follow(GameObject go, Transform target, bool onlyY, float offsetY = 0f)
	{
		ObjectFollow f = go.AddComponent<ObjectFollow>();
		f.target = target;
		f.axisOnlyFollowing = f.followY = onlyY;
		f.offset = new Vector3(0, offsetY, 0);
		return f;
	}

	static Sprite Blank(string name)
	{
		// A sprite with only a name, which is all the host prints of a picture.
		return new Sprite { name = name };
	}

	static void BuildFader(GameObject go)
	{
		FaderReferenceSetup fader = go.AddComponent<FaderReferenceSetup>();
		// The fader starts transparent with input off; ScreenFaderSingleton raises it during a
		// scene change.
		fader.faderCanvasGroup = Group(Make("Fader", go), false);
		GameObject panel = Make("StartupBootstrapAd", go);
		StartupBootstrapAd ad = panel.AddComponent<StartupBootstrapAd>();
		fader.bStrapper = ad;
		ad.bootstrappingAdPanel = panel;
		ad.bootstrappingAdPanelChild = Make("AdBox", panel);
		// The ad box starts inactive, so its image and buttons are neither listed nor clickable
		// until shown.
		ad.bootstrappingAdPanelChild.SetActive(false);
		ad.mainAdImage = ad.bootstrappingAdPanelChild.AddComponent<Image>();
		ad.mainAdButton = Press(Make("AdButton", ad.bootstrappingAdPanelChild));
		ad.adXButton = Press(Make("X", ad.bootstrappingAdPanelChild));
		ad.localBootStrapAds = new OurLocalGameAdAssets[3];
		for (int i = 0; i < ad.localBootStrapAds.Length; i++)
		{
			ad.localBootStrapAds[i] = new OurLocalGameAdAssets { appTitle = "House game " + (i + 1), appImageSprite = Blank("house_ad_" + (i + 1)), appStorePage = "market://details?id=house.game" + (i + 1) };
		}
	}

	static void BuildGame()
	{
		// Nothing here wakes yet: Engine.LoadScene holds back Awake and OnEnable until the builder
		// has returned, so all the fields below are set first.
		GameObject ship = Make("Ship");
		// The controller sits at y = 4000, the height of the ClearedEntireLevel trigger.
		GameObject controllerObject = Make("GameController", null, 0, 4000);
		controllerObject.tag = "GameController";
		GameController gc = controllerObject.AddComponent<GameController>();
		gc.startAndFinishLine = Make("FinishLine").transform;
		gc.endHeightText = Make("EndHeightText", gc.startAndFinishLine.gameObject).AddComponent<TextMesh>();
		gc.caseObject = Make("Case").AddComponent<SkeletonAnimation>();
		gc.moveTimeFinishLine = 1f;
		gc.moveTimeCameraPosAndZoom = 1f;
		gc.playerShipTrans = ship.transform;

		GameObject boundaries = Make("Boundaries");
		// The walls are children of an object that follows the ship on Y only, so they rise with
		// it.
		gc.boundariesGameObejct = Follow(boundaries, ship.transform, true);
		foreach (float x in new[] { -10.5f, 10.5f })
		{
			// Each wall is a trigger box 1 wide and 400 tall at x = ±10.5 from its parent, so its
			// inner face is 10 from the parent and a 0.5 sphere touches it from 9.5.
			GameObject side = Make(x < 0 ? "LeftBoundary" : "RightBoundary", boundaries, x);
			side.tag = "Boundary";
			BoxCollider box = side.AddComponent<BoxCollider>();
			box.size = new Vector3(1, 400, 10);
			box.isTrigger = true;
		}
		GameObject rig = Make("ShipCameraRig");
		// The rig follows the ship with an offset of 8 in Y, and the camera sits 10 units back on
		// z.
		gc.shipCameraGameObject = Follow(rig, ship.transform, false, 8f);
		GameObject cam = Make("ShipCamera", rig, 0, 0, -10);
		gc.shipAndBoundaryCamera = cam.AddComponent<Camera>();
		gc.shipAndBoundaryCamera.orthographicSize = 20f;

		ship.tag = "Player";
		// The ship is tagged Player, with a 0.5 trigger and a Rigidbody; the detection area is its
		// child, so it moves with the ship.
		Trigger(ship, 0.5f);
		ship.AddComponent<Rigidbody>();
		PlayerController pc = ship.AddComponent<PlayerController>();
		AnchorSeeking seeker = ship.AddComponent<AnchorSeeking>();
		seeker.slowUpdateInterval = 0.1f;
		GameObject area = Make("AnchorDetectionArea", ship);
		Trigger(area, 8f);
		seeker.anchorDetectScript = area.AddComponent<AnchorDetectionArea>();
		pc.gc = gc;
		pc.maxSwingDistance = 10f;
		pc.boundaryGameObject = boundaries;
		pc.shipRotationSpeed = 8f;
		pc.topSpeed = 12f;
		pc.playerGibs = s_gibs;
		pc.maxQueueSize = 4;
		pc.anchorPathCirclesCount = 12;
		pc.anchorCirclePathSprite = s_pathMarker;
		pc.camShake = cam.AddComponent<SimpleCameraShake>();
		pc.chromoAb = cam.AddComponent<ChromaticAberration>();
		pc.deathParticles = s_particles;
		pc.lRSourceImage = Make("LineStart");
		pc.lRDestinationImage = Make("LineEnd");
		pc.lRSourceImage.SetActive(false);
		pc.lRDestinationImage.SetActive(false);
		pc.lR = Make("Line").AddComponent<LineRenderer>();

		AnchorCreation anchors = Make("AnchorCreation").AddComponent<AnchorCreation>();
		anchors.target = ship.transform;
		// Anchor placement bounds handed to AnchorCreation: x from -7 to 7, y from 8 to 14.
		anchors.anchorPosXAxisMin = -7f;
		anchors.anchorPosXAxisMax = 7f;
		anchors.anchorPosYAxisMin = 8f;
		anchors.anchorPosYAxisMax = 14f;
		anchors.rewpawnDistance = 60f;
		anchors.typesOfAnchors = new[] { s_anchor };

		GameObject gems = Make("RandomGemSpawning");
		Follow(gems, ship.transform, true);
		RandomGemSpawning spawner = gems.AddComponent<RandomGemSpawning>();
		spawner.minTimeTillSpawn = 6f;
		spawner.maxTimeTillSpawn = 12f;
		spawner.minMoveDistance = 2f;
		spawner.maxMoveDistance = 8f;
		spawner.gemPrefabToUse = s_gem;
		spawner.numOfGemsToPool = 5;

		GameObject background = Make("Background", null, 0, 0, 50);
		background.AddComponent<MeshRenderer>();
		BackgroundScroller scroller = background.AddComponent<BackgroundScroller>();
		scroller.target = cam.transform;
		scroller.distanceFromCamera = 50f;

		GameObject levelEnd = Make("ClearedEntireLevel", null, 0, 4000);
		BoxCollider line = levelEnd.AddComponent<BoxCollider>();
		// A trigger box 40 wide and 2 tall at y = 4000, so the ship's 0.5 sphere reaches it once
		// its centre is at y = 3998.5.
		line.size = new Vector3(40, 2, 10);
		line.isTrigger = true;
		levelEnd.AddComponent<ClearedEntireLevel>();
		Make("FaderCaller").AddComponent<FaderCaller>();
		// The EventSystem makes itself current in OnEnable, which Program.Click uses to mark the
		// pressed button as selected.
		Make("EventSystem").AddComponent<EventSystem>();

		UIManager ui = Make("UIManager").AddComponent<UIManager>();
		// All three panels start hidden, and these buttons have no listener until UIManager.Start
		// adds them.
		ui.titlePanel = Group(Make("TitlePanel", ui.gameObject), false);
		ui.playButton = Press(Make("Play", ui.titlePanel.gameObject));
		ui.shopButton = Press(Make("Shop", ui.titlePanel.gameObject));
		ui.gamePanel = Group(Make("GamePanel", ui.gameObject), false);
		ui.gemText = Label(Make("GemText", ui.gamePanel.gameObject));
		ui.gameOverPanel = Group(Make("GameOverPanel", ui.gameObject), false);
		ui.restartButton = Press(Make("Restart", ui.gameOverPanel.gameObject));
	}

	static void BuildPlayerSelect()
	{
		// This scene's EventSystem becomes current when the scene wakes, since the Game scene's
		// one is destroyed by the load.
		EventSystem events = Make("EventSystem").AddComponent<EventSystem>();
		UIManager ui = Make("UIManager").AddComponent<UIManager>();
		// This UIManager has only a gem text and no panels or buttons, so its Start only sets the
		// text.
		ui.gemText = Label(Make("GemText", ui.gameObject));

		GameObject shopCanvas = Make("ShopCanvas");
		ST_ShopManager shop = shopCanvas.AddComponent<ST_ShopManager>();
		shop.eventSystem = events;
		shop.canvasGroup = Group(shopCanvas, true);
		shop.hasDiaText = Label(Make("HasDia", shopCanvas));
		shop.selectSpaceship = Make("SelectedShip", shopCanvas).AddComponent<Image>();
		// Buy, Equip, AD, Restore and ShopBack call ST_ShopManager methods by name when pressed.
		shop.buyButton = Press(Make("Buy", shopCanvas), shop, "OnClickBuyButton");
		shop.diaObj = Make("Dia", shop.buyButton.gameObject);
		shop.grayDiaObj = Make("GrayDia", shop.buyButton.gameObject);
		shop.priceText = Label(Make("Price", shop.buyButton.gameObject));
		shop.equipButton = Press(Make("Equip", shopCanvas), shop, "OnClickEquipButton");
		shop.adButton = Press(Make("AD", shopCanvas), shop, "OnClickADButton");
		shop.adDelayText = Label(Make("ADDelay", shop.adButton.gameObject));
		shop.restoreButton = Press(Make("Restore", shopCanvas), shop, "OnClickRestoreButton");
		Press(Make("ShopBack", shopCanvas), shop, "OnClickBackButton");
		GameObject scroll = Make("ScrollView", shopCanvas);
		shop.shopScrollView = scroll.AddComponent<ST_ShopScrollView>();
		shop.shopScrollView.content = Make("Content", scroll);
		// Product1 to Product3, each a button whose press calls OnClick on its own
		// ST_ProductObject.
		for (int i = 1; i <= 3; i++)
		{
			GameObject item = Make("Product" + i, shop.shopScrollView.content);
			ST_ProductObject product = item.AddComponent<ST_ProductObject>();
			Press(item, product, "OnClick");
			product.productImg = item.AddComponent<Image>();
			product.shadowImg = Make("Shadow", item).AddComponent<Image>();
			product.nameText = Label(Make("Name", item));
			product.priceObj = Make("PriceTag", item);
			product.diaObj = Make("Dia", product.priceObj);
			product.priceText = Label(Make("Price", product.priceObj));
			product.selectObj = Make("Selected", item);
			product.equipObj = Make("Equipped", item);
		}

		GameObject canvas = Make("PlayerSelectCanvas");
		PlayerSelectCanvas select = canvas.AddComponent<PlayerSelectCanvas>();
		GameObject window = Make("PurchaseWindow", canvas);
		// The purchase window starts hidden, and no script field holds its group.
		Group(window, false);
		select.windowText = Label(Make("WindowText", window));
		select.minusPriceText = Label(Make("MinusPrice", window));
		select.purchaseWindowGemIcon = Make("GemIcon", window).AddComponent<Image>();
		select.closePanelButton = Press(Make("ClosePanel", window));
		select.backButton = Press(Make("Back", canvas));
		select.playerSelectSceneGemText = Label(Make("ShipGemText", canvas));
		select.lockSprite = Blank("lock");
		select.unlockSprite = Blank("unlock");
		select.currentShip = Make("CurrentShip", canvas).AddComponent<SpriteRenderer>();
		// Six ships: prices, buttons, lock images and ship renderers share one index from 0 to 5,
		// and the loop runs over the prices' length.
		select.playerPrices = new[] { 0, 50, 100, 150, 200, 300 };
		select.playerPurchaseButtons = new Button[6];
		select.buttonLockImages = new Image[6];
		select.allPossibleShips = new SpriteRenderer[6];
		for (int i = 0; i < select.playerPrices.Length; i++)
		{
			// Index 0 is Default_Player, the rest NonDefaultPlayer1 to NonDefaultPlayer5; these
			// buttons get no listener here.
			GameObject shipButton = Make(i == 0 ? "Default_Player" : "NonDefaultPlayer" + i, canvas);
			Label(Make("PriceText", shipButton));
			select.buttonLockImages[i] = Make("Lock", shipButton).AddComponent<Image>();
			select.playerPurchaseButtons[i] = Press(shipButton);
			// Ship renderers sit 100 below the canvas origin, each with a blank sprite named
			// ship_0 to ship_5.
			select.allPossibleShips[i] = Make("Ship" + i, canvas, 0, -100).AddComponent<SpriteRenderer>();
			select.allPossibleShips[i].sprite = Blank("ship_" + i);
		}
	}
}
