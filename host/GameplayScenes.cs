// Builders of the Gameplay and Tutorial scenes and the character, coin, block and pillar prefabs (what the Unity scenes and prefabs hold).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class GameplayScenes
{
    /// <summary>
    /// Template objects built once under the prefab root and shared by both scenes. Unity's null
    /// check means a destroyed template is rebuilt on next use.
    /// </summary>
    static GameObject coin, block, movingBlock, pillar, particle, eventItem, shopItem;

    static JToken Prefabs(string key) => Build.Settings["gameplayPrefabs"][key];

    /// <summary>
    /// Scene names come from the SceneManager.Scenes enum values.
    /// </summary>
    public static void Register()
    {
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder(SceneManager.Scenes.Gameplay.ToString(), BuildGameplay);
        UnityEngine.SceneManagement.SceneManager.RegisterBuilder(SceneManager.Scenes.Tutorial.ToString(), BuildTutorial);
    }

    /// <summary>
    /// A template named Character_ plus the id, falling back to the default id when the config or
    /// its characterId is missing.
    /// </summary>
    public static GameObject CharacterPrefab(JToken character)
    {
        return Character(Build.Prefab("Character_" + ((string)character?["characterId"] ?? PlayerProfileData.DEFAULT_CHARACTER_ID)), character);
    }

    // Ball (shape names the model, size is its radius): model (renderer, animator) first so GetComponentInChildren finds its renderer; ground check at the foot; shadow.
    static GameObject Character(GameObject go, JToken character)
    {
        // Deep-cloned so that the size override changes only this character, not the shared
        // settings.
        var s = (JObject)Prefabs("character").DeepClone();
        if (character?["size"] != null)
            s["collider"]["radius"] = character["size"];
        var model = Build.Go((string)character?["shape"] ?? "model", go.transform);
        model.AddComponent<MeshRenderer>();
        var animator = model.AddComponent<Animator>();
        Build.Add<Rigidbody>(go, s["rigidbody"]);
        var sphere = Build.Add<SphereCollider>(go, s["collider"]);
        var control = Build.Add<CharacterControl>(go, s["control"]);
        // Puts the ground check at the bottom of the sphere: radius 0.5 gives local position (0,
        // -0.5, 0). groundCheck and shadowObject are placeholders Fill made during Add.
        control.groundCheck.localPosition = Vector3.down * sphere.radius;
        control.shadowObject.AddComponent<MeshRenderer>();
        var animation = Build.Add<CharacterAnimationControl>(go);
        // The model's Animator replaces the placeholder Fill created.
        animation.characterAnimator = Use(animation.characterAnimator, animator);
        return go;
    }

    /// <summary>
    /// Every root is built inactive and collected in roots, then all are activated together at the
    /// end, after wiring and hiding are done.
    /// </summary>
    static void BuildGameplay()
    {
        var s = Build.Settings["gameplay"];
        var roots = new List<GameObject>();
        var control = Build.Add<GameplayControl>(Root("Gameplay", roots), s["control"]);
        control.coinPrefab = Use(control.coinPrefab, Coin());
        control.characterContainer.localPosition = V(s["characterContainer"]);
        // The backup character sits under the character container and is hidden until used.
        var backup = Character(Build.Go("backupCharacter", control.characterContainer), null);
        backup.SetActive(false);
        control.backupCahracterObject = Use(control.backupCahracterObject, backup);
        World(s, control.characterContainer, roots);

        var go = Root("GameplayCanvas", roots);
        Build.Add<CanvasFader>(go, s["canvasFader"]);
        var c = Build.Add<GameplayCanvasControl>(go, s["canvas"]);
        c.eventContainer = EventContainer(c.eventContainer, s["eventContainer"]);
        // Fill creates placeholders as children of the canvas object; these Under calls move each
        // into the panel that owns it.
        Under(c.countDownPanel, c.countDownText);
        Under(c.gridChagneObject, c.gridChangeImage);
        Under(c.pausePanel, c.closeButton, c.restartButton, c.mainMenuButton);
        Under(c.buyBackPanel, c.gemText, c.continueButton, c.buyBackButton);
        Under(c.noMoreMovesPanel, c.noMoreMovesKeepTrying, c.noMoreMovesContinue, c.noMoreToggle);

        // The reward video component gets its own child of the buy-back panel, and its button
        // placeholder is replaced by the canvas's buyBackVideoButton object.
        var video = Build.Add<RewardVideoButton>(Build.Go("buyBackVideo", c.buyBackPanel.transform), s["rewardVideo"]);
        Under(video, c.buyBackVideoButton);
        video.button = Use(video.button, c.buyBackVideoButton.gameObject);
        Build.OnClick(c.buyBackVideoButton, video, nameof(RewardVideoButton.OnWatchVideoButtonClicked));

        var popup = c.popupPanel.transform;
        c.resultPanel = Use(c.resultPanel, Build.Add<ResultPopupControl>(Build.Go("resultPanel", popup), s["resultPopup"]));
        // The result content starts at scale zero, like the shop popup below.
        c.resultPanel.contentPanel.transform.localScale = Vector3.zero;
        Build.OnClick(c.resultPanel.continueButton, control, nameof(GameplayControl.QuitGame));
        Build.OnClick(c.resultPanel.retryButton, control, nameof(GameplayControl.RestartGame));

        var shop = c.gameplayShopPopup = Use(c.gameplayShopPopup, Build.Add<GameplayShopPopup>(Build.Go("gameplayShopPopup", popup)));
        shop.shipItemPrefab = Use(shop.shipItemPrefab, ShopItem());
        shop.transform.localScale = Vector3.zero;
        // Button adds an Image first, then a new Button component.
        Build.OnClick(Button(Build.Go("cancelButton", shop.transform)), shop, nameof(GameplayShopPopup.OnCancelButtonClicked));

        Build.OnClick(Button(c.clearAllPowerupButton), c, nameof(GameplayCanvasControl.OnClearAllPowerupButtonClicked));
        // The panels go under popupPanel only after their own contents were moved into them.
        Under(c.popupPanel, c.pausePanel, c.buyBackPanel, c.noMoreMovesPanel);
        // Deactivated while the roots are still inactive, so these parts are hidden when the roots
        // come on.
        foreach (var hidden in new[] { c.countDownPanel, c.gridChagneObject, c.popupPanel.gameObject, c.pausePanel, c.buyBackPanel, c.noMoreMovesPanel, c.resultPanel.gameObject, shop.gameObject })
            hidden.SetActive(false);
        c.gridChagneObject.transform.localScale = Vector3.zero;

        foreach (var root in roots)
            root.SetActive(true);
    }

    /// <summary>
    /// Same pattern as BuildGameplay: inactive roots collected, wired, then activated together.
    /// </summary>
    static void BuildTutorial()
    {
        var s = Build.Settings["tutorial"];
        var roots = new List<GameObject>();
        var control = Build.Add<TutorialControl>(Root("Tutorial", roots), s["control"]);
        control.coinPrefab = Use(control.coinPrefab, Coin());
        control.characterContainer.localPosition = V(s["characterContainer"]);
        var profile = BackendManager.Instance != null ? BackendManager.Instance.playerProfile : null;
        var config = CharacterConfiguration.Instance?.GetCharacterConfigById(profile?.selectedCharacterId ?? PlayerProfileData.DEFAULT_CHARACTER_ID);
        // The selected character's configured prefab is copied when available. Without a backend
        // profile, configuration or prefab, a plain character is built instead.
        var character = config?.characterPrefab != null ? Object.Instantiate(config.characterPrefab, control.characterContainer) : Character(Build.Go("Character", control.characterContainer), null);
        character.transform.localPosition = Vector3.zero;
        control.backupCahracterObject = Use(control.backupCahracterObject, character);
        World(s, control.characterContainer, roots);

        var go = Root("TutorialCanvas", roots);
        Build.Add<CanvasFader>(go, s["canvasFader"]);
        var t = Build.Add<TutorialCanvas>(go, s["canvas"]);
        t.eventContainer = EventContainer(t.eventContainer, s["eventContainer"]);
        Under(t.gridChagneObject, t.gridChangeImage);
        Under(t.content, t.background, t.topText, t.bottomText, t.tapToContinue, t.continueButton, t.cancelButton, t.fromFingerPosition, t.toFingerPosition, t.finger);
        Under(t.finger, t.fingerLine);
        // The finger starts at the "from" position and is fully transparent.
        t.fromFingerPosition.localPosition = t.finger.transform.localPosition = V(s["fingerFrom"]);
        t.toFingerPosition.localPosition = V(s["fingerTo"]);
        t.finger.alpha = 0;
        // Only an Image is added here, with no Button component.
        t.clearAllPowerupButton.AddComponent<Image>();
        foreach (var hidden in new[] { t.gridChagneObject, t.content.gameObject, t.eventPanel, t.powerPanel, t.clearAllPowerupButton })
            hidden.SetActive(false);
        t.gridChagneObject.transform.localScale = Vector3.zero;

        foreach (var root in roots)
            root.SetActive(true);
    }

    // Grid with its layouts, event queue, camera, background and the ball's shadow (shared by both scenes).
    static void World(JToken s, Transform cameraTarget, List<GameObject> roots)
    {
        var go = Root("Grid", roots);
        var grid = Build.Add<GridControl>(go, s["grid"]);
        grid.pillarObject = Use(grid.pillarObject, Pillar());
        // Order of the list: plain block first, moving block second.
        grid.blockObjects = new List<BaseBlockControl> { Block(ref block, "block", typeof(BaseBlockControl)), Block(ref movingBlock, "movingBlock", typeof(MovingBlockControl)) };
        // One GridConfig child per entry of gridConfigs, named GridConfig0, GridConfig1 and so on,
        // each populated from its entry.
        grid.gridConfigs = s["gridConfigs"].Select((config, i) => Build.Add<GridConfig>(Build.Go("GridConfig" + i, go.transform), config)).ToList();

        Build.Add<GameplayEventControl>(Root("GameplayEvents", roots), s["events"]);

        var cam = Root("Main Camera", roots);
        cam.transform.position = V(s["cameraPosition"]);
        cam.transform.rotation = Quaternion.Euler(V(s["cameraRotation"]));
        Build.Add<Camera>(cam, s["camera"]);
        var follow = Build.Add<FollowCamera>(cam, s["followCamera"]);
        // The camera follows the character container, and the placeholder target object is
        // removed.
        follow.cameraTarget = Use(follow.cameraTarget, cameraTarget);
        Build.Add<CameraPostProcessingEffect>(cam, s["postProcessing"]);

        var background = Root("Background", roots);
        background.AddComponent<RawImage>();
        Build.Add<BackgroundFader>(background, s["background"]);

        var shadow = Root("CharacterShadow", roots);
        shadow.transform.position = V(s["shadowPosition"]);
        shadow.AddComponent<MeshRenderer>();
        shadow.AddComponent<CharacterShadowControl>();
    }

    /// <summary>
    /// The new container becomes a sibling of the placeholder, under the same parent, and the
    /// placeholder is destroyed. Width from settings is applied only when the container has a
    /// RectTransform.
    /// </summary>
    static GameplayVerticalEventContainer EventContainer(GameplayVerticalEventContainer placeholder, JToken s)
    {
        var container = Use(placeholder, Build.Add<GameplayVerticalEventContainer>(Build.Go("eventContainer", placeholder.transform.parent), s));
        container.itemPrefab = Use(container.itemPrefab, EventItem());
        if (container.transform is RectTransform rect)
            rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, (float)s["width"]);
        return container;
    }

    /// <summary>
    /// Builds the template into the given cache slot on first call only. type must derive from
    /// BaseBlockControl for the cast to hold.
    /// </summary>
    static BaseBlockControl Block(ref GameObject cache, string name, Type type)
    {
        if (cache == null)
        {
            cache = Build.Prefab(name);
            cache.layer = TileLayer();
            Build.Go("model", cache.transform).AddComponent<MeshRenderer>();
            cache.AddComponent<BoxCollider>();
            // Slightly larger trigger on the tile layer, so the landing ball gets OnTriggerEnter (its Jump animation).
            var trigger = cache.AddComponent<BoxCollider>();
            trigger.isTrigger = true;
            // The trigger is 4% larger than the solid collider: size 1.04 against 1.
            trigger.size = Vector3.one * 1.04f;
            var b = (BaseBlockControl)Build.Add(cache, type, Prefabs(name));
            b.activateParticleEffect = Use(b.activateParticleEffect, Particle());
        }
        // A MovingBlockControl is also found here, through its base type.
        return cache.GetComponent<BaseBlockControl>();
    }

    // Spent particle effect: kept inactive, so the copies left under painted blocks show nothing.
    static GameObject Particle()
    {
        if (particle == null)
        {
            particle = Build.Prefab("activateParticle");
            particle.SetActive(false);
        }
        return particle;
    }

    /// <summary>
    /// The pillar renderer's position and scale come from the settings. pillarRenderer itself is a
    /// placeholder made by Fill.
    /// </summary>
    static GameObject Pillar()
    {
        if (pillar == null)
        {
            pillar = Build.Prefab("pillar");
            var p = Build.Add<PillarControl>(pillar, Prefabs("pillar"));
            p.pillarRenderer.transform.localPosition = V(Prefabs("pillar")["rendererPosition"]);
            p.pillarRenderer.transform.localScale = V(Prefabs("pillar")["rendererScale"]);
        }
        return pillar;
    }

    static CoinControl Coin()
    {
        if (coin == null)
        {
            coin = Build.Prefab("coin");
            // The coin template starts at scale zero, its renderer turns with rotationTarget, and
            // its particle effect starts off.
            coin.transform.localScale = Vector3.zero;
            Build.Add<SphereCollider>(coin, Prefabs("coin")["collider"]);
            var c = Build.Add<CoinControl>(coin, Prefabs("coin")["control"]);
            c.renderer.transform.SetParent(c.rotationTarget, false);
            c.particleEffect.SetActive(false);
        }
        return coin.GetComponent<CoinControl>();
    }

    static GameplayEventUIElement EventItem()
    {
        if (eventItem == null)
        {
            eventItem = Build.Prefab("eventItem");
            var e = Build.Add<GameplayEventUIElement>(eventItem, Prefabs("eventItem"));
            // Both special images of the event item start hidden.
            e.rainbowImg.gameObject.SetActive(false);
            e.clearAllImg.gameObject.SetActive(false);
        }
        return eventItem.GetComponent<GameplayEventUIElement>();
    }

    static CurrencyShopItem ShopItem()
    {
        if (shopItem == null)
        {
            shopItem = Build.Prefab("gemShopItem");
            var item = Build.Add<CurrencyShopItem>(shopItem, Prefabs("shopItem"));
            Build.OnClick(item.buyButton, item, nameof(CurrencyShopItem.OnBuyButtonClicked));
        }
        return shopItem.GetComponent<CurrencyShopItem>();
    }

    /// <summary>
    /// Uses the first index GetMaskIndices returns for the configured tile mask. Falls back to the
    /// tileLayer number from settings when there is no configuration or the mask is 0.
    /// </summary>
    static int TileLayer()
    {
        var layers = LayerConfiguration.Instance;
        return layers != null && layers.tileLayer.value != 0 ? LayerMaskUtils.GetMaskIndices(layers.tileLayer)[0] : (int)Prefabs("tileLayer");
    }

    /// <summary>
    /// Created inactive and recorded so the builder can activate it last.
    /// </summary>
    static GameObject Root(string name, List<GameObject> roots)
    {
        var go = Build.Go(name);
        roots.Add(go);
        return go;
    }

    /// <summary>
    /// Adds an Image only if missing, but always adds a new Button.
    /// </summary>
    static Button Button(GameObject go)
    {
        if (go.GetComponent<Image>() == null)
            go.AddComponent<Image>();
        return go.AddComponent<Button>();
    }

    // Moves placeholder objects under a panel, keeping their local placement.
    static void Under(Object parent, params Object[] children)
    {
        foreach (var child in children)
            Go(child).transform.SetParent(Go(parent).transform, false);
    }

    /// <summary>
    /// Any Object that is neither a Component nor a GameObject makes this cast throw.
    /// </summary>
    static GameObject Go(Object o) => o is Component c ? c.gameObject : (GameObject)o;

    // Puts an object of our own in place of the placeholder Build.Fill made for a field, removing the placeholder.
    static T Use<T>(T placeholder, T value) where T : Object
    {
        // Nothing is destroyed when the placeholder is null or already lives on value's object.
        // Otherwise the placeholder's whole object, children included, is destroyed.
        if (placeholder != null && Go(placeholder) != Go(value))
            Object.DestroyImmediate(Go(placeholder));
        return value;
    }

    /// <summary>
    /// A missing token gives Vector3.zero.
    /// </summary>
    static Vector3 V(JToken t) => t == null ? Vector3.zero : t.ToObject<Vector3>();
}
