/*
 * Pause menu: abort to the Menu scene, restart or resume.
 */
using UnityEngine;

public class MenuPause : Menu
{
  private Game game;

  public override void Awake()
  {
    base.Awake();
    game = GameObject.Find("Game").GetComponent<Game>();
  }

  public void OnAbortClicked()
  {
    // Time.timeScale persists across scene loads, so it is reset to 1 before leaving.
    Time.timeScale = 1.0f;
    GameEngineAudio.Instance.Click();
    // The scene name becomes lastPlayedLevel for MenuGameMode's scrolling, and MenuLevel tells
    // MenuManager which menu to open.
    PlayerProfile.Instance.lastPlayedLevel = Application.loadedLevelName;
    PlayerProfile.Instance.returnToMenuAfterGame = "MenuLevel";
    Application.LoadLevel("Menu");
  }

  public void OnRestartClicked()
  {
    Time.timeScale = 1.0f;
    GameEngineAudio.Instance.Click();
    Application.LoadLevel(Application.loadedLevel);
  }

  public void OnResumeClicked()
  {
    GameEngineAudio.Instance.Click();
    game.global.menuManager.PopMenu();
    game.Resume();
  }
}
