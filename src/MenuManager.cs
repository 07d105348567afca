/*
 * Sets background music volume by scene, picks the level menu as the first menu after a level was
 * aborted, and starts music if none is playing.
 */
using UnityEngine;

public class MenuManager : GameEngineMenuManager
{
  public Menu menuLevel;
  public override void Awake()
  {
    // Menu defaults to full volume, levels default to lower volume
    if (Application.loadedLevelName == "Menu")
    {
      GameEngineAudio.Instance.SetBackGroundMusicVolume(1.0f, 1.0f);

      // MenuPause.OnAbortClicked sets MenuLevel; the flag is cleared below, before base.Awake.
      if (PlayerProfile.Instance.returnToMenuAfterGame != null && PlayerProfile.Instance.returnToMenuAfterGame == "MenuLevel")
      {
        intialMenu = menuLevel;
      }
    }
    else
    {
      GameEngineAudio.Instance.SetBackGroundMusicVolume(0.3f, 1.0f);
    }

    PlayerProfile.Instance.returnToMenuAfterGame = null;

    if (!GameEngineAudio.Instance.IsBackgroundMusicPlaying())
    {
      GameEngineAudio.Instance.PlayBackgroundMusic();
    }

    base.Awake();
  }
}
