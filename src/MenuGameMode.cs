/*
 * Level-select menu. On opening it animates a star-based completion bar, scrolls the level map
 * near the last played level, and dims line connections that touch a locked level. UpdateProgress
 * computes the target percentage and Update eases the bar toward it each frame. Level buttons call
 * LoadLevel, which fills MenuLevelLoading's fields before showing that menu, so they are set when
 * its OnMenuOpen reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Select a game mode
/// </summary>
public class MenuGameMode : Menu
{
  /// <summary>
  /// A reference to the main menu
  /// </summary>
  public Menu menuMain;

  public MenuLevelLoading menuLevelLoading;

  /// <summary>
  /// Used to scroll to the last played level
  /// </summary>
  public GameEngineScrollView scrollView;

  /// <summary>
  /// Reference to the menu manager
  /// </summary>
  private MenuManager menuManager;

  public MenuHeader menuHeader;

  public Image imageProgress;
  public TextMeshProUGUI textProgress;

  /// <summary>
  /// Progress
  /// </summary>
  float maxProgressWidth;
  float progress;
  float setProgress;

  public AudioSource audioUnlock;

  /// <summary>
  /// Awake
  /// </summary>
  public override void Awake()
  {
    base.Awake();

    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

    // Replaces any inspector value with the AudioSource on this object, which OnLevelUnlocked
    // plays.
    audioUnlock = GetComponent<AudioSource>();

    // After a game the logo starts fully transparent; OnMenuOpen then clears the flag and plays
    // the LogoFade animation on it.
    if (PlayerProfile.Instance.returnedFromGame)
    {
      Color color = menuHeader.logo.color;
      color.a = 0.0f;
      menuHeader.logo.color = color;
    }

    // Read here, before OnMenuOpen shrinks the bar to zero, so it keeps the full layout width that
    // Update scales from.
    maxProgressWidth = imageProgress.rectTransform.rect.width;
  }

  public override void OnMenuOpen()
  {
    base.OnMenuOpen();

    // Starting from zero makes Update animate the bar up from empty on every open.
    setProgress = 0.0f;

    PlayerProfile.Instance.returnToMenuAfterGame = null;

    if (PlayerProfile.Instance.returnedFromGame)
    {
      PlayerProfile.Instance.returnedFromGame = false;
      menuHeader.logo.GetComponent<Animator>().Play("LogoFade");
    }

    imageProgress.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 0);

    textProgress.text = string.Empty + (int)progress + "%";
    UpdateProgress();
  }

  public void UpdateProgress()
  {
    int totalStars = PlayerProfile.Instance.GetLevelCount() * 3;

    int numGold;
    int numSilver;
    int numBronze;
    int numZero;
    PlayerProfile.Instance.GetAllLevelStars(out numGold, out numSilver, out numBronze, out numZero);

    int gotStars = numGold * 3 + numSilver * 2 + numBronze;

    // Percentage of all possible stars, three per level. Example: 10 levels give 30 stars; 4 gold,
    // 2 silver and 1 bronze give 12 + 4 + 1 = 17, so progress is about 56.7.
    progress = 100.0f / totalStars * gotStars;
  }

  public override void Update()
  {
    base.Update();

    if (progress != setProgress)
    {
      // Rises 50 points per second and is clamped at the target, so 0 to 56.7 takes about 1.1
      // seconds; it only ever rises, which works because OnMenuOpen resets it to 0.
      setProgress += 50.0f * Time.deltaTime;

      if (setProgress > progress)
      {
        setProgress = progress;
      }

      float width = maxProgressWidth / 100.0f * setProgress;
      imageProgress.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
      textProgress.text = string.Empty + (int)progress + "%";
    }
  }

  private bool ScrollTo(string name)
  {
    ScrollRect scrollRect = scrollView.GetComponent<ScrollRect>();

    foreach (Transform child in scrollRect.content)
    {
      if (child.gameObject.name == name)
      {
        scrollView.EnsureVisible(child.gameObject);
        return true;
      }
    }

    return false;
  }

  public override void OnMenuOpened()
  {
    base.OnMenuOpened();

    // Tries the button two levels past the last played one, then one past, then the level itself;
    // for Level_7 that is ButtonLevel9, ButtonLevel8, ButtonLevel7, stopping at the first that
    // exists. Nothing scrolls if no level was played.
    if (!string.IsNullOrEmpty(PlayerProfile.Instance.lastPlayedLevel) && !ScrollTo("ButtonLevel" + (int.Parse(PlayerProfile.Instance.lastPlayedLevel.Replace("Level_", string.Empty)) + 2)))
    {
      if (!ScrollTo("ButtonLevel" + (int.Parse(PlayerProfile.Instance.lastPlayedLevel.Replace("Level_", string.Empty)) + 1)))
      {
        ScrollTo("ButtonLevel" + PlayerProfile.Instance.lastPlayedLevel.Replace("Level_", string.Empty));
      }
    }

    GameEngineUILineConnection[] connections = transform.GetComponentsInChildren<GameEngineUILineConnection>();
    foreach (GameEngineUILineConnection connection in connections)
    {
      string fromLevel = connection.from.gameObject.name.Replace("ButtonLevel", "Level_");
      string toLevel = connection.to.gameObject.name.Replace("ButtonLevel", "Level_");

      // Dimmed to 30% opacity if either end is locked, fully opaque only when both ends are
      // unlocked; Update is called so the new color shows.
      if (!PlayerProfile.Instance.IsLevelUnlocked(fromLevel) || !PlayerProfile.Instance.IsLevelUnlocked(toLevel))
      {
        connection.color = new Color(connection.color.r, connection.color.g, connection.color.b, 0.3f);
        connection.Update();
      }
      else
      {
        connection.color = new Color(connection.color.r, connection.color.g, connection.color.b, 1.0f);
        connection.Update();
      }
    }
  }

  public void OnBackClicked()
  {
    GameEngineAudio.Instance.Click();
    menuManager.ShowMenu(menuMain);
  }

  public void OnOptionsClicked()
  {
    GameEngineAudio.Instance.Click();
  }

  public void LoadLevel(string level, string levelReadableName, int levelIndex)
  {
    PlayerProfile.Instance.timeBonus = 0;

    menuLevelLoading.levelName = level;
    menuLevelLoading.levelReadableName = levelReadableName;
    menuLevelLoading.levelIndex = levelIndex;
    menuManager.ShowMenu(menuLevelLoading);
  }

  public void OnLevelUnlocked()
  {
    audioUnlock.Play();
  }
}
