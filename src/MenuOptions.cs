/*
 * Options menu for audio mute, quality level and restoring purchases; UpdateOptions refreshes the
 * labels on each open and after each button, and Back returns to the previous menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuOptions : Menu
{
  public Text labelQuality;
  public Button buttonRestore;
  public Text labelAudio;
  private MenuManager menuManager;

  public override void Awake()
  {
    base.Awake();

    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
  }

  public override void OnMenuOpen()
  {
    base.OnMenuOpen();

    UpdateOptions();

    // Re-evaluated on every open, so Restore can reappear; it is hidden when the app config
    // disables in-apps (default false) or the build lacks in-app support.
    if (GameEngineAppConfig.Instance.appConfig.getBool("Pricing/InAppsDisabled", false) || !GameEngine.buildConfiguration.inAppSupported)
    {
      buttonRestore.gameObject.SetActive(false);
    }
    else
    {
      buttonRestore.gameObject.SetActive(true);
    }
  }

  public override void OnMenuClosed()
  {
    base.OnMenuClosed();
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

    // A quality level outside these three cases leaves the label unchanged.
    switch (GameEngineQuality.Instance.GetQualityLevelEnum())
    {
      case GameEngineQuality.QualityLevel.Low:
        labelQuality.text = "QUALITY\nLOW";
        break;

      case GameEngineQuality.QualityLevel.Medium:
        labelQuality.text = "QUALITY\nMEDIUM";
        break;

      case GameEngineQuality.QualityLevel.High:
        labelQuality.text = "QUALITY\nHIGH";
        break;
    }
  }

  public void OnQualityClicked()
  {
    GameEngineAudio.Instance.Click();
    GameEngineQuality.Instance.NextQualityLevel();
    UpdateOptions();
  }

  public void OnAudioClicked()
  {
    GameEngineAudio.Instance.Click();
    // Same toggle as MenuMain.OnAudioClicked: flip mute, refresh labels, then stop or restart the
    // music.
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

  public void OnRestorePurchases()
  {
    GameEngineAudio.Instance.Click();
    GameEngineInAppPurchase.Instance.RestorePurchases();
  }

  public void OnBackClicked()
  {
    GameEngineAudio.Instance.Click();
    menuManager.BackMenu();
  }
}
