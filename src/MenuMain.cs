/*
 * Main menu: sets up engine, patch data and backgrounds on Awake, routes back to a submenu after a
 * game, offers an update dialog when patch data names a newer version, and handles audio, play and
 * quit. The main background shows while this menu is up and is swapped for the normal one when it
 * closes or hands off.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.UI;

/// <summary>
/// The main menu which is displayed first
/// </summary>
public class MenuMain : Menu
{
  public Dialog prefabDialog;

  public Text labelAudio;

  public GameEngineMoreGamesMenu menuMoreGames;
  public MenuGameMode menuGameMode;
  public MenuHeader menuHeader;

  private MenuManager menuManager;

  public Background background;
  public Menu[] backToMenus;

  public Button buttonMoreGames;

  public bool quitDialogOpen;

  public override void Awake()
  {
    // Engine and patch setup run before base.Awake; OnMenuOpened later reads the patch plist.
    GameEngine.Initialize();
    GameEnginePatch.Initialize();

    base.Awake();

    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();

    background.backgroundMain.gameObject.SetActive(true);
    background.background.gameObject.SetActive(false);

    // The more-games button is optional, hence the null check; it is hidden when the build lacks
    // more games or runs on Android TV.
    if ((!GameEngine.buildConfiguration.moreGamesSupported) || GameEngineDevice.Instance.IsAndroidTV())
    {
      if (buttonMoreGames != null)
      {
        buttonMoreGames.gameObject.SetActive(false);
      }
    }

    menuHeader.buttonHome.gameObject.SetActive(false);
  }

  public override void OnMenuShow()
  {
    background.backgroundMain.gameObject.SetActive(true);
    background.background.gameObject.SetActive(false);

    base.OnMenuShow();

    UpdateOptions();

    PlayerProfile playerProfile = PlayerProfile.Instance;
    // A null value also enters here; with no matching name in backToMenus it is just reset to
    // null. On a match this menu shows that submenu and deactivates itself.
    if (playerProfile.returnToMenuAfterGame != string.Empty)
    {
      foreach (Menu backToMenu in backToMenus)
      {
        if (backToMenu.name == playerProfile.returnToMenuAfterGame)
        {
          playerProfile.returnToMenuAfterGame = null;

          background.backgroundMain.gameObject.SetActive(false);
          background.background.gameObject.SetActive(true);

          menuManager.ShowMenu(backToMenu);
          gameObject.SetActive(false);
          return;
        }
      }

      playerProfile.returnToMenuAfterGame = null;
    }
  }

  public override void OnMenuClosed()
  {
    base.OnMenuClosed();

    background.backgroundMain.gameObject.SetActive(false);
    background.background.gameObject.SetActive(true);
  }

  public override void OnMenuOpen()
  {
    GameEngine.Instance.location = "MenuMain";
    base.OnMenuOpen();
  }

  public override void OnMenuOpened()
  {
    base.OnMenuOpened();

    // The platform's latest version defaults to the build's own version, so with no entry they are
    // equal and no dialog appears. Example: build 1.2 against latest 1.3 compares as -1 and the
    // dialog is pushed.
    Version latest = new Version(GameEnginePatch.Instance.plist.getString("Global/LatestVersion_" + GameEngineDevice.Instance.platformReadableName, GameEngine.buildConfiguration.gameVersion));
    Version current = new Version(GameEngine.buildConfiguration.gameVersion);
    if (current.CompareTo(latest) == -1)
    {
      Dialog dialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();

      dialog.labelHeader.text = "NEW VERSION AVAILABLE";
      dialog.labelButtonLeft.text = "Cancel";
      dialog.labelButtonRight.text = "Update";
      dialog.labelTitle.text = "Please download the newest version from the store";
      dialog.labelText.text = string.Empty;
      dialog.onRightButton = OnDownloadNewVersion;

      dialog.initialSelectedGameObject = dialog.panelButtonRight;
      menuManager.PushMenu(dialog);
    }
  }

  public void OnDownloadNewVersion()
  {
  }

  public void UpdateOptions()
  {
    if (GameEngineAudio.Instance.muteAllAudio)
    {
      labelAudio.text = "AUDIO OFF";
    }
    else
    {
      labelAudio.text = "AUDIO ON";
    }
  }

  public void OnMoreGamesClicked()
  {
  }

  public void OnAudioClicked()
  {
    GameEngineAudio.Instance.Click();
    // Flips the global mute, refreshes the label, then stops or restarts the background music to
    // match.
    GameEngineAudio.Instance.muteAllAudio = !GameEngineAudio.Instance.muteAllAudio;
    UpdateOptions();
    if (GameEngineAudio.Instance.muteAllAudio)
    {
      GameEngineAudio.Instance.StopBackgroundMusic();
    }
    else
    {
      GameEngineAudio.Instance.PlayBackgroundMusic();
    }
  }

  public void OnPlayClicked()
  {
    GameEngineAudio.Instance.Click();
    menuManager.ShowMenu(menuGameMode);
  }

  public void OnBackClicked()
  {
    GameEngineAudio.Instance.Click();
  }

  public void OnAskQuit()
  {
    GameEngineAudio.Instance.Click();

    Dialog dialog = GameObject.Instantiate(prefabDialog.gameObject).GetComponent<Dialog>();
    dialog.labelTitle.text = "Exit Stickman Lemmings?";
    dialog.labelText.text = "Are you sure you want to close Stickman Lemmings?";
    dialog.labelButtonLeft.text = "QUIT";
    dialog.onLeftButton = OnQuit;
    dialog.labelButtonRight.text = "ABORT";
    dialog.onRightButton = OnQuitCancel;

    dialog.initialSelectedGameObject = dialog.panelButtonRight;
    // Stays true until either dialog button runs.
    quitDialogOpen = true;
    menuManager.PushMenu(dialog);
  }

  public void OnQuit()
  {
    quitDialogOpen = false;
    Application.Quit();
  }

  public void OnQuitCancel()
  {
    quitDialogOpen = false;
  }
}
