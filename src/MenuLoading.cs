/*
 * Startup screen run as a small state machine driven from Update. Awake enters Initializing, where
 * each frame asks the menu manager to show this menu; OnMenuOpen moves to Welcome, and the next
 * Update starts the patch download. The Menu scene is then loaded when the patch stops
 * downloading, whether or not it succeeded, or after five seconds.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

/// <summary>
/// Loading screen that downloads updates before loading the menu.
/// </summary>
public class MenuLoading : Menu
{
  private MenuManager menuManager;
  public Text labelText;

  public bool loading;

  public bool downloadStarted;

  private State state;
  public float stateTime;

  public string expansionPath;
  public string obbPath;
  public string androidExpPath;
  public string androidMainPath;

  private enum State
  {
    Initializing,
    Welcome,
    DownloadPatch,
    DownloadOBB
  };

  public bool downloadedOBBFile;

  private void StateInitializing()
  {
    Debug.Log("StateInitializing");

    stateTime = 0.0f;
    state = State.Initializing;
    labelText.text = "Initializing...";
  }
  private void StateWelcome()
  {
    stateTime = 0.0f;
    state = State.Welcome;

  }

  /// <summary>
  /// Goes straight to Welcome; no OBB download happens here.
  /// </summary>
  private void StateDownloadOBB()
  {
    StateWelcome();
  }

  private void StateDownloadPatch()
  {
    Debug.Log("StateDownloadPatch");

    // Each state entry resets stateTime, so the five-second timeout in Update counts from the
    // start of the patch download.
    stateTime = 0.0f;
    state = State.DownloadPatch;
    labelText.text = "Downloading updates...";
    GameEnginePatch.Initialize();
  }

  public override void Awake()
  {
    base.Awake();
    dontShowNewsFeed = true;
    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
    this.gameObject.SetActive(true);
    StateInitializing();

  }
  public override void OnMenuOpen()
  {
    base.OnMenuOpen();
    StateDownloadOBB();

  }

  public override void OnMenuOpened()
  {
    base.OnMenuOpened();
  }

  private void LoadGame()
  {
    Application.LoadLevel("Menu");
  }

  IEnumerator LoadOBBFileFromCache()
  {
    // Polls every half second until the main OBB path is known, then loads that file through the
    // WWW cache; on success it loads the Loading scene, on error it logs and stops.
    do
    {
      yield return new WaitForSeconds(0.5f);
      androidMainPath = GooglePlayDownloader.GetMainOBBPath(androidExpPath);
    }
    while (androidMainPath == null);

    string uri = "file://" + androidMainPath;
    WWW www = WWW.LoadFromCacheOrDownload(uri, 0);

    yield return www;

    if (www.error != null)
    {
      Debug.Log("Failed to load downloaded OBB File " + www.error);
      yield break;
    }

    else
    {
      Application.LoadLevel("Loading");
    }
  }

  public override void Update()
  {
    stateTime += Time.deltaTime;

    if (state == State.Initializing)
    {
      menuManager.ShowMenu(this, false);
    }

    if (state == State.Welcome)
    {
      StateDownloadPatch();
    }

    if (state == State.DownloadPatch)
    {
      if (stateTime > 5.0f)
      {
        Debug.Log("MenuLoading: Download Patch timed out");
        LoadGame();
      }

      if (!GameEnginePatch.Instance.isDownloading)
      {
        if (GameEnginePatch.Instance.hasDownloaded)
        {
          Debug.Log("MenuLoading: Patch downloaded");
        }
        else
        {
          Debug.Log("MenuLoading: Patch failed to download");
        }
        LoadGame();
      }
    }
  }
}
