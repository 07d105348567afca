/*
 * Plays levels to their end from the menu and checks what the level map shows and the profile
 * keeps: stars, unlocks, the progress percentage and the map's scroll position, plus the pause
 * menu. PlayLevel loads a level and lets its three walkers spawn within 5.1 s. It then saves the
 * first saved of them, explodes the rest and waits 0.1 s for the end to return to the menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Progress
{
  /// <summary>Plays a level to its end, its three walkers saved up to saved, the rest blown up.</summary>
  private static void PlayLevel(int saved, string level = "Level_1")
  {
    Engine.LoadScene(level);
    Play.Do("wait 5.1");
    Lemming[] walkers = Play.Walkers;
    for (int i = 0; i < walkers.Length; i++)
    {
      if (i < saved) walkers[i].GoalReached(true);
      else walkers[i].Explode(true);
    }
    Play.Do("wait 0.1");
  }

  private static float ContentX => GameObject.Find("Content").transform.localPosition.x;

  [Fact]
  public void LevelEnd_MapShowsNewProgressUnlocksNextAndScrollsNear()
  {
    Play.Menu();
    PlayLevel(1);
    Assert.Equal("Menu", Application.loadedLevelName);
    Assert.True(Play.Active("MenuGameMode"));
    Assert.False(Play.Active("MenuMain"));
    Text logo = Play.Get<Text>("Logo");
    Assert.Equal(0, logo.color.a);
    Assert.Equal("LogoFade", logo.GetComponent<Animator>().lastTrigger);
    Assert.Equal("11%", Play.Get<MenuGameMode>("MenuGameMode").textProgress.text);
    Assert.Equal(1f, Play.Get<Image>("Line1").color.a);
    // On return the map content is scrolled to x -900.
    Assert.Equal(-900, ContentX);
    Play.Do("ButtonLevel2 OnClicked", "wait 0.1");
    Assert.Equal("Level_2", Application.loadedLevelName);
  }

  [Fact]
  public void LevelEnd_StarsFromSavedOfSpawned_BestKept_UnlockRule_Percentage()
  {
    Play.Menu();
    PlayerProfile profile = PlayerProfile.Instance;
    PlayLevel(0);
    Assert.Equal(0, profile.GetLevelStars("Level_1"));
    Assert.False(profile.IsLevelUnlocked("Level_2"));

    // Stars equal walkers saved out of three: none saved leaves Level_2 locked, two unlock Level_2
    // only, and a later run saving one keeps the best of two.
    PlayLevel(2);
    Assert.Equal(2, profile.GetLevelStars("Level_1"));
    Assert.True(profile.IsLevelUnlocked("Level_2"));
    Assert.False(profile.IsLevelUnlocked("Level_3"));
    PlayLevel(1);
    Assert.Equal(2, profile.GetLevelStars("Level_1"));
    Assert.Equal("22%", Play.Get<MenuGameMode>("MenuGameMode").textProgress.text);

    PlayLevel(3, "Level_2");
    Assert.Equal(3, profile.GetLevelStars("Level_2"));
    // 22% is 2 of 9 stars; three more on Level_2 give 5 of 9, 55.6%, shown as 55%, which fits nine
    // stars in all, rounded down.
    Assert.Equal("55%", Play.Get<MenuGameMode>("MenuGameMode").textProgress.text);
  }

  [Fact]
  public void Pause_ResumeRestartAbort()
  {
    Play.Level();
    Play.Do("wait 1.5", "Game Pause");
    Lemming l = Play.Walkers[0];
    float x = l.transform.position.x;
    Assert.True(Play.Active("MenuPause"));
    // While paused, a second of frames leaves the walker where it was; after resume, 0.5 s at 2
    // units per second moves it about 1, past x + 0.9.
    Play.Do("wait 1");
    Assert.Equal(x, l.transform.position.x);

    Play.Do("MenuPause OnResumeClicked", "wait 0.5");
    Assert.False(Play.Active("MenuPause"));
    Assert.True(l.transform.position.x > x + 0.9f);

    // Restart reloads Level_1 with no walkers yet and time running again, and Abort returns to the
    // map with time restored.
    Play.Do("Game Pause", "MenuPause OnRestartClicked");
    Assert.Equal("Level_1", Application.loadedLevelName);
    Assert.Empty(Play.Walkers);
    Assert.Equal(1, Time.timeScale);

    Play.Do("Game Pause", "MenuPause OnAbortClicked");
    Assert.Equal("Menu", Application.loadedLevelName);
    Assert.True(Play.Active("MenuGameMode"));
    Assert.Equal(1, Time.timeScale);
    Assert.Equal(-900, ContentX);
  }
}
