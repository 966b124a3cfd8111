// The game's two scenes, "main" and "play", built in code: only the objects, children, components
// and inspector values the scripts look up or are handed, with blank placeholder sprites and clips.
// This stands in for the scene and prefab files the engine would load.
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using VoxelBusters.NativePlugins;

public static class Scenes
{
    /// <summary>
    /// Holder for prefabs that last the whole run; it is kept across scene loads and stays
    /// inactive.
    /// </summary>
    private static GameObject assets;
    /// <summary>
    /// Holder for the scene being built. It is null until the first scene builds, so Prefab then
    /// falls back to assets.
    /// </summary>
    private static GameObject sceneAssets;

    private static Sprite Blank(string name) { return new Sprite(name, 1f, 1f); }

    /// <summary>
    /// Components are added in the order given, so a script listed after Canvas, Button or Image is
    /// added once those are already on the object. SetParent with false keeps local values.
    /// </summary>
    private static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    private static T Add<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    /// <summary>A prefab: kept under an inactive holder, so only its copies come to life.</summary>
    private static GameObject Prefab(string name, params Type[] components)
    {
        // Inside a scene builder the scene's holder is used, otherwise the run-wide one, so the
        // ShopItem made in Register lasts for both scenes.
        return Make(name, (sceneAssets ?? assets).transform, components);
    }

    /// <summary>The scene's own prefabs go with the scene.</summary>
    private static void ScenePrefabs()
    {
        // Not marked DontDestroyOnLoad, unlike assets. Each builder must call this before its
        // first Prefab, or its prefabs land in the previous holder.
        sceneAssets = new GameObject("ScenePrefabs");
        sceneAssets.SetActive(false);
    }

    private static void Texts(Transform parent, params string[] names)
    {
        foreach (string n in names) Add<Text>(n, parent);
    }

    private static void Buttons(Transform parent, params string[] names)
    {
        foreach (string n in names) Make(n, parent, typeof(Button), typeof(Image));
    }

    /// <summary>What the project's settings and the outside consoles hold; then both scenes are registered.</summary>
    public static void Register()
    {
        // Cleared so that a repeated Register does not put run-wide prefabs into a scene holder
        // left from the last run.
        sceneAssets = null;
        assets = new GameObject("Assets");
        UnityEngine.Object.DontDestroyOnLoad(assets);
        assets.SetActive(false);

        // Each path maps to a blank sprite, for code that loads it through Resources by that path.
        Resources.Register("v3/rating", Blank("rating"));
        Resources.Register("v3/facebook", Blank("facebook"));
        Resources.Register("v3/별점 소스/별_1", Blank("star_off"));
        Resources.Register("v3/별점 소스/별", Blank("star_on"));
        // Shop entry prefab with title, price and sale texts and a sale badge, loadable as
        // ui/ShopItem instead of being referenced by a dialog.
        GameObject shopItem = Prefab("ShopItem", typeof(Image));
        Texts(shopItem.transform, "TextTitle", "TextPrice", "TextPriceSale", "TextPriceRetail");
        Add<Image>("ImageRetail", shopItem.transform);
        Texts(Make("ShopSale", shopItem.transform, typeof(Image)).transform, "TextSale");
        Resources.Register("ui/ShopItem", shopItem);

        NPSettings.GameServicesSettings.LeaderboardMetadataCollection = new[] { new LeaderboardMetadata { GlobalID = "leaderboardBestStage" } };
        RewardBasedVideoAd.ConfigureReward("reward", 1);

        // Builders are stored here, not run; Engine runs one when that scene is started or loaded.
        Engine.RegisterScene("main", BuildMain);
        Engine.RegisterScene("play", BuildPlay);
    }

    private static void Camera()
    {
        GameObject cam = Make("Main Camera", null, typeof(Camera));
        // The MainCamera tag is what Camera.main finds, and Program.Screen uses it to turn world
        // points into screen points. At z -10 the camera sits in front of the z 0 plane.
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
    }

    private static void BuildMain()
    {
        GameDirector director = GameDirector.Instance;
        // The director survives scene loads, so its clips are set only the first time main is
        // built.
        if (director.clipButtonClick == null) director.clipButtonClick = new AudioClip("button_click");
        if (director.clipMusic == null) director.clipMusic = new AudioClip("bgm");

        // Must come first, because the dialogs below are prefabs and go into this holder.
        ScenePrefabs();
        Camera();
        // Dialogs are handed over as prefabs and the director opens one by its name, e.g.
        // CanvasPopupGameExit on escape, so these names must stay.
        Add<UIDialogManager>("UIDialogManager", null).GameDialogs = new[] { ShopDialog(), RouletteDialog(), StarDialog(), ExitDialog() };

        GameObject canvas = Make("CanvasMain", null, typeof(Canvas), typeof(UIMain));
        Transform t = canvas.transform;
        Texts(t, "TextCoin", "TextCoinNeedSkip", "TextStageToSkip", "TextGiftTimeRemain");
        Add<Image>("ImageLockSkip", t);
        GameObject gift = Make("ButtonGift", t, typeof(Button), typeof(Image));
        Add<Image>("ImageBtnGift", gift.transform);
        Add<Text>("TextNumBtnGift", gift.transform);
        Buttons(t, "ButtonStart", "ButtonSkipStart", "ButtonRank", "ButtonAchievement", "ButtonShop", "ButtonCredit");
        // The star button carries its own script, with a coin image and text as children.
        GameObject sns = Make("ButtonSnsStar", t, typeof(Button), typeof(Image), typeof(UIButtonSnsStar));
        Add<Image>("ImageCoinSNS", sns.transform);
        Add<Text>("TextCoinSNS", sns.transform);
    }

    private static void BuildPlay()
    {
        ScenePrefabs();
        Camera();
        // GeneralBrick.MoveDown asks the director's playgroundSetting for cell bounds.
        Make("PlaygroundSetting", null, typeof(PlaygroundSetting));

        GameStage stage = Add<GameStage>("GameStage", null);
        // One ball prefab and one brick prefab; each item kind has its own prefab built by Item.
        stage.BallPrefabs = new[] { BallPrefab() };
        stage.BrickPrefabs = new[] { BrickPrefab() };
        stage.BrickItemBallPrefab = Item<BrickItemBall>("ItemBall");
        stage.BrickItemBouncePrefab = Item<BrickItemBounce>("ItemBounce");
        stage.BrickItemCoinPrefab = Item<BrickItemCoin>("ItemCoin");
        stage.BrickItemCrossPrefab = Item<BrickItemCross>("ItemCross");
        stage.BrickItemDoublePrefab = Item<BrickItemDouble>("ItemDouble");
        stage.BrickItemHolePrefab = Item<BrickItemHole>("ItemHole");
        stage.BrickItemRandomPrefab = Item<BrickItemRandom>("ItemRandom");
        stage.AllClearPref = Prefab("AllClear", typeof(SpriteRenderer));
        stage.AllClearPref.GetComponent<SpriteRenderer>().sprite = Blank("all_clear");
        stage.soundBrickCrash.Add(new AudioClip("brick_crash1"));
        stage.soundBrickCrash.Add(new AudioClip("brick_crash2"));
        stage.soundBrickCrash.Add(new AudioClip("brick_crash3"));
        stage.clipShooting = new AudioClip("shoot");
        stage.clipGameEnd = new AudioClip("game_end");
        stage.tut_hand = Blank("tut_hand");
        stage.tut_guideline = Blank("tut_guideline");
        stage.tut_aniController = new RuntimeAnimatorController("tut_hand", new AnimationClip("tut_hand_move", 1f));

        Make("TouchController", null, typeof(TouchController));
        // Four walls. Only the bottom one is tagged cage2, on its own layer, and that is where
        // GuideLine stops the aiming guide.
        foreach (string wall in new[] { "Cage_left", "Cage_top", "Cage_right", "Cage_bottom" })
        {
            GameObject cage = Make(wall, null, typeof(BoxCollider2D), typeof(CageAdjustment));
            cage.tag = wall == "Cage_bottom" ? "cage2" : "cage";
            cage.layer = LayerMask.NameToLayer(wall == "Cage_bottom" ? "BallBouncingLayer2" : "BallBouncingLayer");
        }
        // Named Canvas to match GeneralBrick's default canvasName: bricks parent their notation
        // texts to the object found by that name.
        Make("Canvas", null, typeof(Canvas));
        Make("CanvasItem", null, typeof(Canvas));

        GameObject ui = Make("CanvasUI", null, typeof(Canvas), typeof(UIGamePlay));
        Texts(ui.transform, "TextMaxNew", "TextMaxStage", "TextStage", "TextCoin", "TextBalls");
        Buttons(ui.transform, "ButtonBag", "ButtonSpeed", "ButtonSkipNext", "ButtonPause");

        GameObject panel = Make("GameSettingPanel", null, typeof(GameSettingPanel));
        // There are 27 fields, each made as InputField_ plus the name. Program's type command
        // reaches them by that full name, e.g. type InputField_balls 5.
        foreach (string field in new[] { "cell", "columns", "rows", "LTX", "LTY", "balls", "minV", "maxV", "radiusBall", "radiusBrick",
            "interval", "stage", "guide", "angle", "bound", "sensitive", "genBrick", "2x", "15x", "genItemBall", "genItemETC",
            "itemBounce", "itemCross", "itemDouble", "itemHole", "itemRandom", "unknownBrick" })
        {
            Add<InputField>("InputField_" + field, panel.transform);
        }
        Make("UIGameSettingChange", null, typeof(UIGameSettingChange));

        // The play scene's own dialog set; the shop, roulette and exit dialogs are built again
        // here as new prefabs.
        Add<UIDialogManager>("UIDialogManager", null).GameDialogs = new[] {
            RelayDialog(), EndDialog(), ShopDialog(), BagDialog(), PauseDialog(), RouletteDialog(), ExitDialog() };
    }

    private static GameObject BallPrefab()
    {
        GameObject ball = Prefab("Ball", typeof(SpriteRenderer), typeof(CircleCollider2D), typeof(BallMovement));
        // Tagged ball; Show counts balls by their BallMovement, not by this tag.
        ball.tag = "ball";
        ball.GetComponent<SpriteRenderer>().sprite = Blank("ball");
        return ball;
    }

    private static GameObject BrickPrefab()
    {
        GameObject brick = Prefab("Brick", typeof(Brick), typeof(SpriteRenderer), typeof(CircleCollider2D));
        // On the same bouncing layer as the side and top walls, not the bottom wall's layer.
        brick.layer = LayerMask.NameToLayer("BallBouncingLayer");
        brick.GetComponent<SpriteRenderer>().sprite = Blank("brick");
        Transform group = Make("RenderGroup", brick.transform).transform;
        Add<SpriteRenderer>("brick_base", group).sprite = Blank("brick_base");
        GameObject animator = Make("animator", group, typeof(Animator), typeof(BrickRenderGroupAnimatorPlayer));
        AnimationClip hit = new AnimationClip("brick_hit", 0.5f);
        // The hit clip lasts 0.5 s and calls OnHitAnimationAt with 1 at its midpoint, 0.25 s.
        hit.AddEvent(new AnimationEvent { functionName = "OnHitAnimationAt", time = 0.25f, intParameter = 1 });
        animator.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("brick", hit);
        return brick;
    }

    /// <summary>
    /// T must be a GeneralBrick, so every item gets its grid position, hits and notation from it.
    /// Its sprite is named after the prefab.
    /// </summary>
    private static GameObject Item<T>(string name) where T : GeneralBrick
    {
        GameObject item = Prefab(name, typeof(T), typeof(SpriteRenderer), typeof(CircleCollider2D));
        item.GetComponent<SpriteRenderer>().sprite = Blank(name);
        return item;
    }

    private static GameObject Dialog(string name, params Type[] scripts)
    {
        // The Canvas goes on the dialog's root: Program orders dialogs by the sortingOrder of the
        // root Canvas, and Show lists only root copies that have one.
        GameObject dlg = Prefab(name, typeof(Canvas));
        foreach (Type t in scripts) dlg.AddComponent(t);
        return dlg;
    }

    private static GameObject ShopDialog()
    {
        GameObject dlg = Dialog("CanvasShopDialog", typeof(UIGameShopDialog), typeof(ShopData));
        Buttons(dlg.transform, "ButtonAds");
        // The shop's item list sits at Scroll View/Viewport/Content, and Content gets a
        // RectTransform.
        Transform view = Make("Scroll View", dlg.transform).transform;
        Make("Content", Make("Viewport", view).transform, typeof(RectTransform));
        return dlg;
    }

    private static GameObject RouletteDialog()
    {
        GameObject dlg = Dialog("CanvasRouletteDialog", typeof(UIGameRoulette));
        GameObject wheel = Make("Roulette", dlg.transform, typeof(Canvas), typeof(Animator), typeof(SpriteRenderer), typeof(Roulette));
        wheel.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("roulette", new AnimationClip("roulette_loop", 1f));
        Roulette roulette = wheel.GetComponent<Roulette>();
        // Inspector values are copied as they stand; the two arrays have three entries each.
        roulette.minuss = new[] { 3f, 2f, 1f };
        roulette.loopBounds = new[] { 3, 6, 1000 };
        // Six texts, T1 to T6, on the wheel.
        for (int i = 1; i <= 6; i++) Add<Text>("T" + i, wheel.transform);
        Texts(Make("TopBox", dlg.transform).transform, "TextGold");
        Add<SpriteRenderer>("background", dlg.transform);
        // ButtonStart sits under its own Canvas, named CanvasLastOrder.
        Buttons(Make("CanvasLastOrder", dlg.transform, typeof(Canvas)).transform, "ButtonStart");
        Add<SpriteRenderer>("Roulette_arrow", dlg.transform);
        return dlg;
    }

    private static GameObject StarDialog()
    {
        GameObject dlg = Dialog("CanvasStarDialog", typeof(UIGameStarDialog));
        // Five star buttons, ButtonStar1 to ButtonStar5.
        for (int i = 1; i <= 5; i++) Make("ButtonStar" + i, dlg.transform, typeof(Button), typeof(Image));
        return dlg;
    }

    private static GameObject ExitDialog() { return Dialog("CanvasPopupGameExit", typeof(UIPopupExit)); }

    private static GameObject RelayDialog()
    {
        GameObject dlg = Dialog("CanvasPopupGameRelay", typeof(UIPopupRelay));
        // TextCoin here is a child of ButtonCoin, not of the dialog root.
        Texts(Make("ButtonCoin", dlg.transform, typeof(Button)).transform, "TextCoin");
        Texts(dlg.transform, "TextCountdown");
        return dlg;
    }

    private static GameObject EndDialog()
    {
        GameObject dlg = Dialog("CanvasPopupGameEnd", typeof(UIPopupEnd));
        // Same skip names as on the main canvas: ButtonSkipStart, TextCoinNeedSkip,
        // TextStageToSkip and ImageLockSkip.
        Buttons(dlg.transform, "ButtonSkipStart");
        Texts(dlg.transform, "TextCoinNeedSkip", "TextStageToSkip", "TextStage");
        Add<Image>("ImageLockSkip", dlg.transform);
        return dlg;
    }

    private static GameObject BagDialog()
    {
        GameObject dlg = Dialog("CanvasBagDialog", typeof(UIGameBagDialog));
        Texts(dlg.transform, "TextCoin");
        // Four item buttons, ButtonItem1 to ButtonItem4.
        Buttons(dlg.transform, "ButtonItem1", "ButtonItem2", "ButtonItem3", "ButtonItem4");
        return dlg;
    }

    private static GameObject PauseDialog()
    {
        GameObject dlg = Dialog("CanvasPauseDialog", typeof(UIPopupPause));
        UIPopupPause pause = dlg.GetComponent<UIPopupPause>();
        // On and off sprites for the effect and music switches.
        pause.btn_bgm_on = Blank("btn_bgm_on");
        pause.btn_bgm_off = Blank("btn_bgm_off");
        pause.btn_effect_on = Blank("btn_effect_on");
        pause.btn_effect_off = Blank("btn_effect_off");
        Buttons(dlg.transform, "ButtonSound", "ButtonSoundBgm");
        return dlg;
    }
}
