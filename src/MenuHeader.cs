/*
 * Header bar that hides the no-ads and leaderboard buttons when the build, ad state or store rules
 * rule them out. Awake subscribes to purchase and app-config events and OnDestroy unsubscribes, so
 * each purchase or config download re-runs UpdateHeader.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Header of the menus with the options, no-ads, leaderboards and home buttons.
/// </summary>
public class MenuHeader : MonoBehaviour
{
  public MenuOptions menuOptions;

  public Button buttonNoAds;
  public Button buttonLeaderboards;
  public Button buttonHome;
  public Text logo;

  public MenuHeader()
  {
  }

  public void Awake()
  {
    GameEngine.Initialize();
    GameEngineInAppPurchase.productPurchasedEvent += OnProductPurchased;
    GameEngineAppConfig.appConfigDownloadedEvent += OnAppConfigDownloaded;

    UpdateHeader();
  }

  public void OnAppConfigDownloaded()
  {
    UpdateHeader();
  }

  /// <summary>
  /// Only hides buttons and never shows them, so a hidden button stays hidden for this header's
  /// lifetime; no-ads goes if any condition below holds.
  /// </summary>
  public void UpdateHeader()
  {
    if (GameEngineAds.Instance.adsDisabledPermanently || GameEngineStorage.Instance.appFirstInstallType == GameEngineStorage.InstallType.PAID)
    {
      buttonNoAds.gameObject.SetActive(false);
    }

    if (!GameEngine.buildConfiguration.inAppSupported)
    {
      buttonNoAds.gameObject.SetActive(false);
    }

    if (!GameEngineInAppPurchase.Instance.ShouldShowInApps())
    {
      buttonNoAds.gameObject.SetActive(false);
    }

    if (!GameEngine.buildConfiguration.leaderboardsSupported)
    {
      buttonLeaderboards.gameObject.SetActive(false);
    }
  }

  public void OnMenuOptions()
  {
    GameEngineAudio.Instance.Click();
    GameObject.Find("MenuManager").GetComponent<MenuManager>().ShowMenu(menuOptions);
  }

  public void OnNoAdsClicked()
  {
    GameEngineAudio.Instance.Click();
    // Buys the first configured in-app product.
    GameEngineInAppPurchase.Instance.PurchaseProduct(GameEngine.buildConfiguration.inAppProducts[0].identifier);
  }

  public void OnGameCenterClicked()
  {
    GameEngineAudio.Instance.Click();
    GameEngineGameCenter.Instance.ShowLeaderboards();
  }

  /// <summary>
  /// Unsubscribing stops the static events from calling a destroyed header.
  /// </summary>
  public void OnDestroy()
  {
    GameEngineInAppPurchase.productPurchasedEvent -= OnProductPurchased;
    GameEngineAppConfig.appConfigDownloadedEvent -= OnAppConfigDownloaded;
  }

  public void OnProductPurchased(string productId)
  {
    UpdateHeader();
  }
}
