/*
 * Builds every scene of the build in code and links them to Engine by name before any scene is
 * loaded. Register adds one builder per scene, fills the walker clips' event tables and sets which
 * layers ignore each other. Each builder makes objects through the small helpers below, sets the
 * fields that other scripts read, and leaves menus inactive until a menu manager shows them.
 * Prefabs are registered with Engine.Prefab, each child prefab before the walker prefab that
 * refers to it.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes of the build, made as the editor would: the objects, components and prefabs that the
/// scripts' fields and Find calls expect, with the values an inspector would hold.
/// </summary>
public static class Scenes
{
  /// <summary>
  /// LemmingPrefab puts walkers on 8, their block triggers on 9 and bombs on 10, and Register's
  /// collision rules use the same numbers.
  /// </summary>
  public const int LemmingLayer = 8, BlockTriggerLayer = 9, BombLayer = 10;

  public static void Register()
  {
    // A second call returns at once, so the scenes, clip events and layer rules are set up only
    // once.
    if (Engine.sceneCount > 0) return;
    Engine.AddScene("Loading", BuildLoading);
    Engine.AddScene("Menu", BuildMenu);
    // These names follow the "Level_" + number pattern that PlayerProfile uses for stars and
    // unlocks, and all three share one layout.
    for (int i = 1; i <= 3; i++) Engine.AddScene("Level_" + i, BuildLevel);

    // The walker's animation clips, by the events that they send.
    Animator.clipEvents["Bridge"] = new[] { (0.2f, "TakeBridge"), (0.6f, "PutBridge") };
    Animator.clipEvents["Throw"] = new[] { (0.2f, "CreateBomb"), (0.5f, "TossBomb") };
    Animator.clipEvents["Jump"] = new[] { (0.9f, "OnJumpFinished") };

    // The project's layer collision matrix: walkers pass through one another, and bombs through walkers.
    Physics.IgnoreLayerCollision(LemmingLayer, LemmingLayer);
    Physics.IgnoreLayerCollision(BombLayer, LemmingLayer);
  }

  /// <summary>
  /// SetParent with false keeps local values, so x and y are measured from the parent, or from the
  /// world origin when parent is null.
  /// </summary>
  private static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, params Type[] types)
  {
    GameObject g = new GameObject(name, types);
    g.transform.SetParent(parent, false);
    g.transform.localPosition = new Vector3(x, y);
    return g;
  }

  private static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0) where T : Component
  {
    return Obj(name, parent, x, y).AddComponent<T>();
  }

  private static Text Label(string name, Transform parent, string text = "")
  {
    Text label = Add<Text>(name, parent);
    label.text = text;
    return label;
  }

  /// <summary>
  /// Menus start inactive; GameEngineMenuManager.PushMenu is what activates them.
  /// </summary>
  private static T Menu<T>(string name) where T : GameEngineMenu
  {
    T menu = Add<T>(name);
    menu.gameObject.SetActive(false);
    return menu;
  }

  /// <summary>A box from x0 to x1 and y0 to y1, with its pivot at the bottom centre.</summary>
  private static GameObject Block(string name, float x0, float x1, float y0, float y1, string tag = "Untagged")
  {
    // For example, Block("Step", 2, 4, 0, 0.3f) sits at (3, 0) with size (2, 0.3, 2) and centre
    // (0, 0.15), so it spans x 2 to 4 and y 0 to 0.3.
    BoxCollider box = Add<BoxCollider>(name, null, (x0 + x1) / 2, y0);
    box.size = new Vector3(x1 - x0, y1 - y0, 2);
    box.center = new Vector3(0, (y1 - y0) / 2, 0);
    box.tag = tag;
    return box.gameObject;
  }

  private static void BuildLoading()
  {
    Add<MenuManager>("MenuManager");
    MenuLoading loading = Add<MenuLoading>("MenuLoading");
    loading.labelText = Label("LabelText", loading.transform);
    Label("LabelDots", loading.transform).gameObject.AddComponent<LoadingDots>();
  }

  private static void BuildMenu()
  {
    Canvas canvas = Add<Canvas>("Canvas");
    Text logo = Label("Logo", canvas.transform, "LOGO");
    logo.gameObject.AddComponent<Animator>();
    logo.gameObject.AddComponent<MenuLogo>();

    Background background = Add<Background>("Background");
    background.backgroundMain = Obj("BackgroundMain", background.transform);
    background.background = Obj("BackgroundMenus", background.transform);

    MenuHeader header = Add<MenuHeader>("MenuHeader");
    header.logo = logo;
    header.buttonNoAds = Add<Button>("ButtonNoAds", header.transform);
    header.buttonLeaderboards = Add<Button>("ButtonLeaderboards", header.transform);
    header.buttonHome = Add<Button>("ButtonHome", header.transform);

    MenuOptions options = Menu<MenuOptions>("MenuOptions");
    options.labelAudio = Label("LabelAudio", options.transform);
    options.labelQuality = Label("LabelQuality", options.transform);
    options.buttonRestore = Add<Button>("ButtonRestore", options.transform);
    header.menuOptions = options;

    MenuLevelLoading levelLoading = Menu<MenuLevelLoading>("MenuLevelLoading");
    levelLoading.labelLevelName = Label("LabelLevelName", levelLoading.transform);
    levelLoading.labelHint = Label("LabelHint", levelLoading.transform);
    levelLoading.hints = new[] { "HINT: A BLOCKER TURNS THE OTHERS AROUND", "HINT: BOMBS BLOW AWAY WEAK WALLS" };
    levelLoading.backgroundCanvasGroup = levelLoading.gameObject.AddComponent<CanvasGroup>();

    MenuMain main = Menu<MenuMain>("MenuMain");
    MenuGameMode map = Menu<MenuGameMode>("MenuGameMode");
    map.gameObject.AddComponent<AudioSource>();
    map.menuMain = main;
    map.menuLevelLoading = levelLoading;
    map.menuHeader = header;
    map.imageProgress = Obj("ImageProgress", map.transform, 0, 0, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    map.imageProgress.rectTransform.rect.width = 400;
    map.textProgress = Add<TextMeshProUGUI>("TextProgress", map.transform);
    map.scrollView = Add<GameEngineScrollView>("ScrollView", map.transform);
    // The content is a child of the scroll view, and it is the transform that
    // GameEngineScrollView.EnsureVisible moves through ScrollRect.content.
    RectTransform content = (RectTransform)Obj("Content", map.scrollView.transform, 0, 0, typeof(RectTransform)).transform;
    map.scrollView.gameObject.AddComponent<ScrollRect>().content = content;
    // Three level buttons are placed in the content at x = 300, 600 and 900.
    GameObject[] buttons = Enumerable.Range(1, 3)
      .Select(i => Obj("ButtonLevel" + i, content, 300 * i, 0, typeof(RectTransform), typeof(Image), typeof(Button), typeof(MenuButtonGameMode)))
      .ToArray();
    // There is one line per pair of neighbouring buttons, so three buttons give Line1 from button
    // 1 to 2 and Line2 from 2 to 3.
    for (int i = 1; i < buttons.Length; i++)
    {
      GameEngineUILineConnection line = Obj("Line" + i, map.transform, 0, 0, typeof(Image)).AddComponent<GameEngineUILineConnection>();
      line.from = buttons[i - 1];
      line.to = buttons[i];
      line.gameObject.AddComponent<LimitLineAlpha>();
    }

    // The dialog is registered as a prefab, and MenuMain gets the prefab itself rather than a live
    // dialog.
    main.prefabDialog = DialogPrefab();
    main.labelAudio = Label("LabelAudio", main.transform);
    main.menuMoreGames = Menu<GameEngineMoreGamesMenu>("MenuMoreGames");
    main.menuGameMode = map;
    main.menuHeader = header;
    main.background = background;
    main.backToMenus = new Menu[] { map };
    main.buttonMoreGames = Add<Button>("ButtonMoreGames", main.transform);

    MenuManager menuManager = Add<MenuManager>("MenuManager");
    menuManager.intialMenu = main;
    menuManager.menuLevel = map;

    // The walkers that stroll across the menu, between two walls.
    Block("MenuGround", -6, 6, -1, 0);
    Block("MenuWallLeft", -6, -5.5f, 0, 3);
    Block("MenuWallRight", 5.5f, 6, 0, 3);
    MenuLemmings lemmings = Add<MenuLemmings>("MenuLemmings", null, -3, 0.5f);
    lemmings.lemmingPrefab = LemmingPrefab();
    lemmings.lemmingsMax = 3;
  }

  private static Dialog DialogPrefab()
  {
    Dialog dialog = Add<Dialog>("Dialog");
    dialog.labelHeader = Label("LabelHeader", dialog.transform);
    dialog.labelTitle = Label("LabelTitle", dialog.transform);
    dialog.labelText = Label("LabelText", dialog.transform);
    dialog.labelButtonLeft = Label("LabelButtonLeft", dialog.transform);
    dialog.labelButtonRight = Label("LabelButtonRight", dialog.transform);
    dialog.panelButtonRight = Obj("PanelButtonRight", dialog.transform);
    Engine.Prefab(dialog.gameObject);
    return dialog;
  }

  /// <summary>
  /// One layout serves every level. Walking right from the spawn point: a low step, a Moveable
  /// crate, an edge down to the lower ground, a Pendulum, an Explodable wall, a pit with a Mover
  /// below it, and far ground with a Finish. An Erase wall closes the left end.
  /// </summary>
  private static void BuildLevel()
  {
    Add<Camera>("Main Camera", null, 8, 0).tag = "MainCamera";
    MenuManager menuManager = Add<MenuManager>("MenuManager");
    MenuPause pause = Menu<MenuPause>("MenuPause");
    Label("LabelPaused", pause.transform, "PAUSED");
    Global global = Add<Global>("Global");
    global.menuManager = menuManager;

    // Game.OnLemmingsDeactivate ends the level only once lemmingsToSpawn has reached zero and
    // every spawned walker is out. EndLevel then gives 3 * saved / spawned stars, so 2 of 3 saved
    // gives 2.
    LemmingsManager lemmingsManager = Add<LemmingsManager>("LemmingsManager");
    lemmingsManager.lemmingsToSpawn = 3;
    lemmingsManager.delayFirstSpawn = 1;
    lemmingsManager.delaySpawn = 2;
    // Under a manager at the origin, this puts spawning at (0, 0.5), half a unit above
    // GroundHigh's top at y = 0.
    lemmingsManager.spawnPoint = Obj("SpawnPoint", lemmingsManager.transform, 0, 0.5f).transform;
    lemmingsManager.prefabLemming = LemmingPrefab().gameObject;

    Game game = Add<Game>("Game");
    game.@global = global;
    game.lemmingsManager = lemmingsManager;
    game.menuPause = pause;

    // Bomb.Update looks for Explodable objects by tag.
    Block("WallErase", -5, -4, 0, 3, "Erase");
    Block("GroundHigh", -5, 10, -3, 0);
    Block("Step", 2, 4, 0, 0.3f);
    // The crate is tagged Moveable and given a Rigidbody, unlike the plain ground blocks.
    GameObject crate = Block("Moveable", 5.5f, 6, 0, 0.3f, "Moveable");
    crate.AddComponent<Rigidbody>();
    Moveable moveable = crate.AddComponent<Moveable>();
    moveable.limitRotationZ = true;
    moveable.dragX = true;
    Block("GroundLow", 10, 20, -4, -3);
    GameObject pendulum = Block("Pendulum", 13, 13.3f, -3, -2.7f);
    pendulum.AddComponent<AudioSource>().clip = new AudioClip("Swing");
    pendulum.AddComponent<Pendulum>();
    // This wall's pivot is at (16.25, -3), and a bomb goes off against it only when the bomb is
    // under 2 units from that point.
    Block("WallExplodable", 16, 16.5f, -3, 0, "Explodable").AddComponent<Explodable>();
    // The Mover starts with its pivot at (21, -12). At its destination (21, -4) it spans y -4 to
    // -3, level with the tops of GroundLow and GroundFar, and fills the pit from x = 20 to 22.
    GameObject moverBlock = Block("Mover", 20, 22, -12, -11);
    moverBlock.AddComponent<AudioSource>().clip = new AudioClip("Motor");
    Mover mover = moverBlock.AddComponent<Mover>();
    mover.destinationPosition = new Vector3(21, -4);
    mover.clipDone = new AudioClip("Done");
    Block("GroundFar", 22, 30, -4, -3);
    Block("Finish", 25, 25.5f, -3, -2.7f, "Finish");
  }

  /// <summary>The walker prefab, with its own prefabs for bridge pieces, bombs, explosions and blood.</summary>
  private static Lemming LemmingPrefab()
  {
    Lemming lemming = Add<Lemming>("Lemming");
    GameObject g = lemming.gameObject;
    // Bridge.Start picks out overlapping walkers by this tag to ignore their colliders.
    g.tag = "Lemming";
    g.layer = LemmingLayer;
    g.AddComponent<Animator>();
    g.AddComponent<Rigidbody>();
    lemming.audioSource = g.AddComponent<AudioSource>();
    // Each public AudioClip field of Lemming gets a clip named after that field.
    foreach (var clip in typeof(Lemming).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
    {
      clip.SetValue(lemming, new AudioClip(clip.Name));
    }
    lemming.physicsStandard = new PhysicMaterial();
    lemming.physicsBlock = new PhysicMaterial();
    // With radius 0.25, height 1.3 and centre 0.65, the capsule spans y 0 to 1.3 above the
    // walker's pivot.
    lemming.collisionCollider = g.AddComponent<CapsuleCollider>();
    lemming.collisionCollider.radius = 0.25f;
    lemming.collisionCollider.height = 1.3f;
    lemming.collisionCollider.center = new Vector3(0, 0.65f);
    // The ground check covers y -0.05 to 0.25, reaching just below the walker's feet.
    lemming.groundCheckSphereCollider = Add<SphereCollider>("GroundCheck", g.transform, 0, 0.1f);
    lemming.groundCheckSphereCollider.radius = 0.15f;
    lemming.blockDistance = 0.35f;
    // Mask 1 selects layer 0 only, so it leaves out layers 8 to 10 for walkers, block triggers and
    // bombs.
    lemming.layerMaskGround = 1;
    lemming.blockLayerMask = 1;
    lemming.shadow = Obj("Shadow", g.transform).transform;

    lemming.character = g.AddComponent<GameEngineAnimatedCharacter>();
    lemming.character.transformLeftHand = Obj("HandLeft", g.transform, -0.3f, 0.8f).transform;
    lemming.character.transformRightHand = Obj("HandRight", g.transform, 0.3f, 0.8f).transform;

    LemmingExploder exploder = Add<LemmingExploder>("Exploder", g.transform);
    exploder.lemming = lemming;
    exploder.timeLeft = 5;
    exploder.textMesh = Add<TextMeshPro>("Countdown", exploder.transform, 0, 1.6f);
    // The exploder starts inactive, with a timeLeft of 5.
    exploder.gameObject.SetActive(false);
    lemming.exploder = exploder.gameObject;

    // The block trigger stays disabled and sits on its own layer 9, the same size as the walker's
    // capsule.
    BoxCollider blockTrigger = Add<BoxCollider>("BlockTrigger", g.transform);
    blockTrigger.gameObject.layer = BlockTriggerLayer;
    blockTrigger.gameObject.AddComponent<LemmingBlockTrigger>();
    blockTrigger.isTrigger = true;
    blockTrigger.enabled = false;
    blockTrigger.size = new Vector3(1, 1.3f, 1);
    blockTrigger.center = new Vector3(0, 0.65f);
    lemming.colliderBlockTrigger = blockTrigger;

    // One explosion prefab serves both the walker and its bomb, which gets it below.
    lemming.prefabExplosion = Engine.Prefab(new GameObject("Explosion"));
    lemming.prefabBlood = Engine.Prefab(new GameObject("Blood"));

    Bomb bomb = Add<Bomb>("Bomb");
    // The bomb is kinematic until Bomb.Kick clears that, and its collider is off until
    // EnableCollider turns it on.
    bomb.tag = "Moveable";
    bomb.gameObject.layer = BombLayer;
    Rigidbody bombBody = bomb.gameObject.AddComponent<Rigidbody>();
    bombBody.mass = 10;
    bombBody.drag = 1;
    bombBody.isKinematic = true;
    SphereCollider bombCollider = bomb.gameObject.AddComponent<SphereCollider>();
    bombCollider.radius = 0.15f;
    bombCollider.enabled = false;
    bomb.bombCollider = bombCollider;
    bomb.prefabExplosion = lemming.prefabExplosion;
    lemming.prefabBomb = Engine.Prefab(bomb.gameObject);

    Bridge bridge = Add<Bridge>("Bridge");
    bridge.colliderBox = bridge.gameObject.AddComponent<BoxCollider>();
    bridge.colliderBox.size = new Vector3(1, 0.2f, 1);
    // The bridge's Animator is switched off on the prefab.
    bridge.gameObject.AddComponent<Animator>().enabled = false;
    Engine.Prefab(bridge.gameObject);
    lemming.prefabBridge = bridge;

    // The walker is registered last, after the explosion, blood, bomb and bridge prefabs that its
    // fields point to.
    Engine.Prefab(g);
    return lemming;
  }
}
