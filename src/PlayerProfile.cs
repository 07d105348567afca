using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's progress for the whole run: the stars of each level and where to return after a
/// level.
/// </summary>
public class PlayerProfile
{
  public static PlayerProfile Instance = new PlayerProfile();

  public bool returnedFromGame;
  public string returnToMenuAfterGame;
  public string lastPlayedLevel;
  public int timeBonus;

  private Dictionary<string, int> levelStars = new Dictionary<string, int>();

  /// <summary>
  /// Scenes 0 and 1 are Loading and Menu; every later scene in the build is a level.
  /// </summary>
  public int GetLevelCount()
  {
    return Application.levelCount - 2;
  }

  public int GetLevelStars(string level)
  {
    int stars;
    levelStars.TryGetValue(level, out stars);
    return stars;
  }

  /// <summary>
  /// Only a better result is kept.
  /// </summary>
  public void SetLevelStars(string level, int stars)
  {
    if (stars > GetLevelStars(level))
    {
      levelStars[level] = stars;
    }
  }

  public void GetAllLevelStars(out int gold, out int silver, out int bronze, out int zero)
  {
    gold = silver = bronze = zero = 0;
    for (int i = 1; i <= GetLevelCount(); i++)
    {
      switch (GetLevelStars("Level_" + i))
      {
        case 3: gold++; break;
        case 2: silver++; break;
        case 1: bronze++; break;
        default: zero++; break;
      }
    }
  }

  /// <summary>
  /// Level_1 is always open; Level_N opens once Level_N-1 has a star.
  /// </summary>
  public bool IsLevelUnlocked(string level)
  {
    int index = int.Parse(level.Replace("Level_", string.Empty));
    return index == 1 || GetLevelStars("Level_" + (index - 1)) > 0;
  }
}
