/*
 * Runs the menus from the loading scene through Program.Main or Play.Menu and presses their
 * buttons with typed commands. The tests check labels, which objects are active, the background
 * music and Engine.quit. The patch file path, the build configuration and app config values are
 * process-wide, and several tests set them back at the end because all tests share one engine
 * state.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class Menus
{
  [Fact]
  public void LoadingScreenReachesMainMenu_WithAndWithoutPatch()
  {
    // GetTempFileName creates an empty file that serves as the patch on the first pass; the second
    // pass points at the same name with .missing added, a file that is not created.
    string patch = Path.GetTempFileName();
    TextWriter console = Console.Out;
    foreach (bool present in new[] { true, false })
    {
      GameEnginePatch.path = present ? patch : patch + ".missing";
      // Main's console output is captured into output and its input is empty; the real console is
      // restored before the asserts.
      StringWriter output = new StringWriter();
      Console.SetOut(output);
      Console.SetIn(new StringReader(string.Empty));
      Program.Main();
      Console.SetOut(console);

      string text = output.ToString();
      // Both passes must reach the main menu with audio on; only the MenuLoading line depends on
      // whether the patch file is there.
      Assert.Contains("StateInitializing", text);
      Assert.Contains("StateDownloadPatch", text);
      Assert.Contains(present ? "MenuLoading: Patch downloaded" : "MenuLoading: Patch failed to download", text);
      Assert.Contains("scene Menu | menus: MenuMain", text);
      Assert.Contains("text LabelAudio: AUDIO ON", text);
    }
  }

  [Fact]
  public void MainMenu_AudioToggleAndQuitDialogButtons()
  {
    Play.Menu();
    Text label = Play.Get<MenuMain>("MenuMain").labelAudio;
    // Each press flips the label and the background music together, starting from audio on.
    Play.Do("MenuMain OnAudioClicked");
    Assert.Equal("AUDIO OFF", label.text);
    Assert.False(GameEngineAudio.Instance.IsBackgroundMusicPlaying());
    Play.Do("MenuMain OnAudioClicked");
    Assert.Equal("AUDIO ON", label.text);
    Assert.True(GameEngineAudio.Instance.IsBackgroundMusicPlaying());

    Play.Do("MenuMain OnAskQuit");
    Assert.Equal("Exit Stickman Lemmings?", Play.Get<Dialog>("Dialog(Clone)").labelTitle.text);
    // The right button closes the dialog without quitting and the main menu stays; the left button
    // sets Engine.quit.
    Play.Do("Dialog(Clone) OnRightButtonClicked");
    Assert.False(Play.Active("Dialog(Clone)"));
    Assert.True(Play.Active("MenuMain"));
    Assert.False(Engine.quit);
    Play.Do("MenuMain OnAskQuit", "Dialog(Clone) OnLeftButtonClicked");
    Assert.True(Engine.quit);
  }

  [Fact]
  public void MainMenu_NewVersionDialogOnlyForNewerVersion_MoreGamesHiddenWhenUnsupported()
  {
    GameEnginePatch.path = Path.GetTempFileName();
    // A latest version of 1.10 opens the new-version dialog while 1.0 opens none, and turning
    // moreGamesSupported off hides the More Games button.
    File.WriteAllText(GameEnginePatch.path, "Global/LatestVersion_Desktop=1.10\n");
    Play.Menu();
    Assert.Equal("NEW VERSION AVAILABLE", Play.Get<Dialog>("Dialog(Clone)").labelHeader.text);
    Assert.True(Play.Active("ButtonMoreGames"));

    File.WriteAllText(GameEnginePatch.path, "Global/LatestVersion_Desktop=1.0\n");
    GameEngine.buildConfiguration.moreGamesSupported = false;
    Play.Menu();
    Assert.False(Play.Active("Dialog(Clone)"));
    Assert.False(Play.Active("ButtonMoreGames"));
    // Both settings are put back for the tests that follow, since they share this state.
    GameEngine.buildConfiguration.moreGamesSupported = true;
    GameEnginePatch.path = "patch.txt";
  }

  [Fact]
  public void Header_OptionsNoAdsUnpaidLeaderboards()
  {
    Play.Menu();
    // The NoAds and Game Center presses open no other menu: both buttons and the main menu stay
    // active, and Options then replaces the main menu.
    Play.Do("MenuHeader OnNoAdsClicked", "MenuHeader OnGameCenterClicked");
    Assert.True(Play.Active("ButtonNoAds"));
    Assert.True(Play.Active("ButtonLeaderboards"));
    Assert.True(Play.Active("MenuMain"));
    Play.Do("MenuHeader OnMenuOptions");
    Assert.True(Play.Active("MenuOptions"));
    Assert.False(Play.Active("MenuMain"));
  }

  [Fact]
  public void Header_HidesNoAdsForEachReason_LeaderboardsWhenUnsupported()
  {
    GameEngine.BuildConfiguration build = GameEngine.buildConfiguration;
    // Each setter turns one reason on or off: ads disabled for good, a paid first install, no
    // in-app support, or InAppsDisabled in the app config.
    Action<bool>[] reasons =
    {
      on => GameEngineAds.Instance.adsDisabledPermanently = on,
      on => GameEngineStorage.Instance.appFirstInstallType = on ? GameEngineStorage.InstallType.PAID : GameEngineStorage.InstallType.FREE,
      on => build.inAppSupported = !on,
      on => GameEngineAppConfig.Instance.appConfig.values["Pricing/InAppsDisabled"] = on.ToString(),
    };
    // Each reason alone must hide NoAds on a fresh menu, and it is undone before the next, so no
    // two ever overlap.
    foreach (Action<bool> reason in reasons)
    {
      reason(true);
      Play.Menu();
      Assert.False(Play.Active("ButtonNoAds"));
      reason(false);
    }
    // With all reasons off NoAds shows again, while turning leaderboards off hides only the
    // leaderboards button.
    build.leaderboardsSupported = false;
    Play.Menu();
    Assert.True(Play.Active("ButtonNoAds"));
    Assert.False(Play.Active("ButtonLeaderboards"));
    build.leaderboardsSupported = true;
  }

  [Fact]
  public void Options_QualityCyclesAudioRestoreAndBack()
  {
    Play.Menu();
    Play.Do("MenuHeader OnMenuOptions");
    MenuOptions options = Play.Get<MenuOptions>("MenuOptions");
    string[] cycle = { "QUALITY\nLOW", "QUALITY\nMEDIUM", "QUALITY\nHIGH" };
    // The first label depends on the saved quality, so the expected labels follow its place in the
    // cycle; from MEDIUM, three presses give HIGH, LOW and MEDIUM.
    int start = Array.IndexOf(cycle, options.labelQuality.text);
    for (int i = 1; i <= 3; i++)
    {
      Play.Do("MenuOptions OnQualityClicked");
      Assert.Equal(cycle[(start + i) % 3], options.labelQuality.text);
    }
    Play.Do("MenuOptions OnAudioClicked");
    Assert.Equal("AUDIO OFF", options.labelAudio.text);
    Assert.False(GameEngineAudio.Instance.IsBackgroundMusicPlaying());
    // Restore shows while in-apps are allowed, and Back from options opened on the main menu
    // returns to it.
    Assert.True(Play.Active("ButtonRestore"));
    Play.Do("MenuOptions OnRestorePurchases", "MenuOptions OnBackClicked");
    Assert.True(Play.Active("MenuMain"));

    GameEngineAppConfig.Instance.appConfig.values["Pricing/InAppsDisabled"] = "true";
    // With InAppsDisabled set to true, options opened from the level map hide Restore, and Back
    // returns to the map; the key is removed afterwards.
    Play.Do("MenuMain OnPlayClicked", "MenuHeader OnMenuOptions");
    Assert.False(Play.Active("ButtonRestore"));
    Play.Do("MenuOptions OnBackClicked");
    Assert.True(Play.Active("MenuGameMode"));
    GameEngineAppConfig.Instance.appConfig.values.Remove("Pricing/InAppsDisabled");
  }

  [Fact]
  public void LevelMap_ProgressBarUnlockSoundLockedButtonAndBack()
  {
    Play.Menu();
    // Three stars on Level_1 give 33%, matching the 11% per star the Progress tests show; the bar
    // starts at width 4 and after a second reaches a third of 400, 133.33.
    PlayerProfile.Instance.SetLevelStars("Level_1", 3);
    Play.Do("MenuMain OnPlayClicked");
    MenuGameMode map = Play.Get<MenuGameMode>("MenuGameMode");
    Assert.Equal("33%", map.textProgress.text);
    Assert.Equal(4, map.imageProgress.rectTransform.rect.width, 2);
    Play.Do("wait 1");
    Assert.Equal(400f / 3, map.imageProgress.rectTransform.rect.width, 2);

    // OnLevelUnlocked plays the map's sound, and pressing locked level 3 keeps the map open.
    Play.Do("MenuGameMode OnLevelUnlocked", "ButtonLevel3 OnClicked");
    Assert.True(map.GetComponent<AudioSource>().isPlaying);
    Assert.True(Play.Active("MenuGameMode"));
    Play.Do("MenuGameMode OnBackClicked");
    Assert.True(Play.Active("MenuMain"));
  }

  [Fact]
  public void LevelMap_LinesDimUnlessBothEndsUnlocked_NeverBrighterThanAnEnd()
  {
    Play.Menu();
    // One star unlocks level 2, so Line1, between levels 1 and 2, is fully opaque while Line2
    // stays at 0.3.
    PlayerProfile.Instance.SetLevelStars("Level_1", 1);
    Play.Do("MenuMain OnPlayClicked");
    Assert.Equal(1f, Play.Get<Image>("Line1").color.a);
    Assert.Equal(0.3f, Play.Get<Image>("Line2").color.a);

    // Dimming the level 2 button to 0.5 pulls Line1 down to 0.5 within 0.1 s, so a line is never
    // brighter than either end.
    Play.Get<Image>("ButtonLevel2").color = new Color(1, 1, 1, 0.5f);
    Play.Do("wait 0.1");
    Assert.Equal(0.5f, Play.Get<Image>("Line1").color.a);
    Assert.Equal(0.3f, Play.Get<Image>("Line2").color.a);
  }

  [Fact]
  public void LevelLoading_NameHintSceneActivationAndMusic()
  {
    Play.Menu();
    // Level 1 shows its name and no hint; the scene still reads Menu on the first frame and is
    // Level_1 by 0.1 s, with the music at 0.3 volume.
    Play.Do("MenuMain OnPlayClicked", "ButtonLevel1 OnClicked");
    MenuLevelLoading loading = Play.Get<MenuLevelLoading>("MenuLevelLoading");
    Assert.Equal("LEVEL 1", loading.labelLevelName.text);
    Assert.Equal(string.Empty, loading.labelHint.text);
    Assert.Equal("Menu", Application.loadedLevelName);
    Play.Do("wait 0.1");
    Assert.Equal("Level_1", Application.loadedLevelName);
    Assert.Equal(0.3f, GameEngineAudio.Instance.backgroundMusicVolume);

    Play.Menu();
    // The map's LoadLevel command is given the scene, name and number directly, and for level 4
    // the hint is one of the loading screen's hints.
    Play.Do("MenuMain OnPlayClicked", "MenuGameMode LoadLevel Level_3 LEVEL4 4");
    loading = Play.Get<MenuLevelLoading>("MenuLevelLoading");
    Assert.Contains(loading.labelHint.text, loading.hints);
  }

  [Fact]
  public void Decoration_LogoDriftsDotsCycleMenuWalkersUpToMax()
  {
    Play.Menu();
    Transform logo = GameObject.Find("Logo").transform;
    float x = logo.position.x;
    // A LoadingDots component on a new Text is sampled every 0.48 s; the samples run .., ..., .,
    // .., ..., a cycle of three.
    Text dots = new GameObject("Dots", typeof(Text), typeof(LoadingDots)).GetComponent<Text>();
    string seen = string.Empty;
    for (int i = 0; i < 5; i++)
    {
      Play.Do("wait 0.48");
      seen += dots.text + " ";
    }
    Assert.Equal(".. ... . .. ... ", seen);
    Assert.NotEqual(x, logo.position.x);

    // After 20 more seconds the menu has spawned walkers up to its cap of three.
    Play.Do("wait 20");
    Assert.Equal(3, Play.Walkers.Length);
    Assert.Equal(3, Play.Get<MenuLemmings>("MenuLemmings").lemmingsActive);
  }
}
