// A small replacement of the studio's GameEngine layer, written from what the game's scripts call.
// The patch server, config server, ads, billing, sign-in and device are stand-ins: the patch and the
// app config are local files of key=value lines, billing answers unpaid, nobody is signed in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>One shared instance per type.</summary>
public class GameEngineSingleton<T> where T : new()
{
  private static T instance;
  public static T Instance => instance == null ? instance = new T() : instance;
}

public class GameEngine : GameEngineSingleton<GameEngine>
{
  public class InAppProduct
  {
    public string identifier;
  }

  /// <summary>Plain defaults; a test may change them.</summary>
  public class BuildConfiguration
  {
    public string gameVersion = "1.0";
    public bool inAppSupported = true, leaderboardsSupported = true, moreGamesSupported = true;
    public InAppProduct[] inAppProducts = { new InAppProduct { identifier = "noads" } };
  }

  public static BuildConfiguration buildConfiguration = new BuildConfiguration();
  private static bool initialized;
  public string location;

  /// <summary>Once per run: loads the app config.</summary>
  public static void Initialize()
  {
    if (initialized) return;
    initialized = true;
    GameEngineAppConfig.Instance.Read();
  }
}

/// <summary>Key=value lines of a local file; a missing file has no keys.</summary>
public class GameEnginePlist
{
  public Dictionary<string, string> values = new Dictionary<string, string>();

  public static GameEnginePlist Read(string path)
  {
    GameEnginePlist plist = new GameEnginePlist();
    foreach (string line in File.Exists(path) ? File.ReadAllLines(path) : new string[0])
    {
      int i = line.IndexOf('=');
      if (i > 0) plist.values[line.Substring(0, i).Trim()] = line.Substring(i + 1).Trim();
    }
    return plist;
  }

  public string getString(string key, string defaultValue) => values.TryGetValue(key, out string v) ? v : defaultValue;
  public bool getBool(string key, bool defaultValue) => values.TryGetValue(key, out string v) ? bool.Parse(v) : defaultValue;
}

/// <summary>Stand-in for the patch server: reads the patch file at path (GAME_PATCH_FILE, else patch.txt).</summary>
public class GameEnginePatch : GameEngineSingleton<GameEnginePatch>
{
  public static string path = Environment.GetEnvironmentVariable("GAME_PATCH_FILE") ?? "patch.txt";
  public bool isDownloading, hasDownloaded;
  public GameEnginePlist plist = new GameEnginePlist();

  public static void Initialize()
  {
    Instance.hasDownloaded = File.Exists(path);
    Instance.plist = GameEnginePlist.Read(path);
    Instance.isDownloading = false;
  }
}

/// <summary>Stand-in for the config server: the app config file at path (GAME_APP_CONFIG, else appconfig.txt).</summary>
public class GameEngineAppConfig : GameEngineSingleton<GameEngineAppConfig>
{
  public static string path = Environment.GetEnvironmentVariable("GAME_APP_CONFIG") ?? "appconfig.txt";
  public static event Action appConfigDownloadedEvent;
  public GameEnginePlist appConfig = new GameEnginePlist();

  internal void Read()
  {
    appConfig = GameEnginePlist.Read(path);
    appConfigDownloadedEvent?.Invoke();
  }
}

/// <summary>Audio as state only: no device. Music does not play while muted.</summary>
public class GameEngineAudio : GameEngineSingleton<GameEngineAudio>
{
  public bool muteAllAudio;
  public float backgroundMusicVolume = 1;
  public bool backgroundMusicPlaying;
  public int clicks;
  public List<AudioClip> oneShots = new List<AudioClip>();

  public void Click() => clicks++;
  public void PlayOneShot(AudioClip clip) => oneShots.Add(clip);
  public void PlayBackgroundMusic() => backgroundMusicPlaying = !muteAllAudio;
  public void StopBackgroundMusic() => backgroundMusicPlaying = false;
  public bool IsBackgroundMusicPlaying() => backgroundMusicPlaying;
  public void SetBackGroundMusicVolume(float volume, float seconds) => backgroundMusicVolume = volume;
}

public static class GameEngineMath
{
  public static bool GetRandomBool() => UnityEngine.Random.Range(0, 2) == 0;

  public static float ScaleValueWithSourceClamped(float value, float fromMin, float fromMax, float toMin, float toMax)
  {
    return toMin + Mathf.Clamp01((value - fromMin) / (fromMax - fromMin)) * (toMax - toMin);
  }
}

/// <summary>A ragdoll here is a body that lies where it fell: it stops moving.</summary>
public class GameEngineAnimatedCharacter : MonoBehaviour
{
  public bool isRagdoll;
  public Transform transformLeftHand, transformRightHand;

  public void EnableRagdoll()
  {
    isRagdoll = true;
    GetComponent<Rigidbody>().isKinematic = true;
  }
}

public class GameEngineMenu : MonoBehaviour
{
  public bool dontShowNewsFeed;
  public GameObject initialSelectedGameObject;

  public virtual void Awake() { }
  public virtual void Update() { }
  public virtual void OnMenuShow() { }
  public virtual void OnMenuOpen() { }
  public virtual void OnMenuOpened() { }
  public virtual void OnMenuClose() { }
  public virtual void OnMenuClosed() { }
}

public class GameEngineMoreGamesMenu : GameEngineMenu
{
}

/// <summary>Shows one menu at a time, with menus pushed over it; BackMenu returns to the one before.</summary>
public class GameEngineMenuManager : MonoBehaviour
{
  public GameEngineMenu intialMenu;
  private readonly List<GameEngineMenu> openMenus = new List<GameEngineMenu>();
  private GameEngineMenu previousMenu;

  public virtual void Awake()
  {
    ShowMenu(intialMenu);
  }

  public void ShowMenu(GameEngineMenu menu, bool animated = true)
  {
    if (openMenus.Count > 0) previousMenu = openMenus[0];
    while (openMenus.Count > 0) PopMenu();
    if (menu != null) PushMenu(menu);
  }

  public void PushMenu(GameEngineMenu menu)
  {
    openMenus.Add(menu);
    menu.gameObject.SetActive(true);
    menu.OnMenuShow();
    menu.OnMenuOpen();
    menu.OnMenuOpened();
  }

  public void PopMenu()
  {
    GameEngineMenu menu = openMenus.Last();
    openMenus.Remove(menu);
    menu.OnMenuClose();
    menu.gameObject.SetActive(false);
    menu.OnMenuClosed();
  }

  public void BackMenu()
  {
    ShowMenu(previousMenu);
  }
}

/// <summary>A line between two level buttons on the map; Update gives its Image the line's color.</summary>
public class GameEngineUILineConnection : MonoBehaviour
{
  public GameObject from, to;
  public Color color = Color.white;

  public void Update()
  {
    GetComponent<Image>().color = color;
  }
}

public class GameEngineScrollView : MonoBehaviour
{
  /// <summary>Moves the content so that the child sits at the view's centre.</summary>
  public void EnsureVisible(GameObject child)
  {
    RectTransform content = GetComponent<ScrollRect>().content;
    content.localPosition = content.localPosition - child.transform.position + transform.position;
  }
}

public class GameEngineQuality : GameEngineSingleton<GameEngineQuality>
{
  public enum QualityLevel { Low, Medium, High }
  private QualityLevel level;

  public QualityLevel GetQualityLevelEnum() => level;
  public void NextQualityLevel() => level = (QualityLevel)(((int)level + 1) % 3);
}

/// <summary>The install is never PAID here.</summary>
public class GameEngineStorage : GameEngineSingleton<GameEngineStorage>
{
  public enum InstallType { FREE, PAID }
  public InstallType appFirstInstallType = InstallType.FREE;
}

/// <summary>Device stand-in: a desktop, never an Android TV.</summary>
public class GameEngineDevice : GameEngineSingleton<GameEngineDevice>
{
  public string platformReadableName = "Desktop";
  public bool IsAndroidTV() => false;
}

/// <summary>Ad stand-in: shows nothing.</summary>
public class GameEngineAds : GameEngineSingleton<GameEngineAds>
{
  public bool adsDisabledPermanently;
}

/// <summary>Billing stand-in: answers unpaid, buys and restores nothing, never raises productPurchasedEvent.</summary>
public class GameEngineInAppPurchase : GameEngineSingleton<GameEngineInAppPurchase>
{
  public static event Action<string> productPurchasedEvent;

  public void PurchaseProduct(string productId) => Debug.Log("InAppPurchase: " + productId + " not purchased (no store here)");
  public void RestorePurchases() => Debug.Log("InAppPurchase: nothing to restore (no store here)");
  public bool ShouldShowInApps() => !GameEngineAppConfig.Instance.appConfig.getBool("Pricing/InAppsDisabled", false);
}

/// <summary>Sign-in stand-in: no player is ever signed in.</summary>
public class GameEngineGameCenter : GameEngineSingleton<GameEngineGameCenter>
{
  public void ShowLeaderboards() => Debug.Log("GameCenter: no player is signed in");
}
