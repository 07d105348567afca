using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button for a game mode.
/// </summary>
public class MenuButtonGameMode : MonoBehaviour
{
  protected PlayerProfile playerProfile;
  protected Button button;
  protected MenuManager menuManager;

  public MenuButtonGameMode()
  {
  }

  /// <summary>
  /// Needs a scene object named MenuManager; subclasses overriding Start must call this or button
  /// and menuManager stay unset.
  /// </summary>
  public virtual void Start()
  {
    playerProfile = PlayerProfile.Instance;
    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
    button = GetComponent<Button>();
    button.onClick.AddListener(OnClicked);
  }

  /// <summary>
  /// Handle click on the game mode button.
  /// </summary>
  public virtual void OnClicked()
  {
    // ButtonLevelN starts Level_N from the level map; a locked level does not start.
    string level = gameObject.name.Replace("ButtonLevel", "Level_");
    if (playerProfile.IsLevelUnlocked(level))
    {
      string number = level.Replace("Level_", string.Empty);
      GetComponentInParent<MenuGameMode>().LoadLevel(level, "LEVEL " + number, int.Parse(number));
    }
  }
}
