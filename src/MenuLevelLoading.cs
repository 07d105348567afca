/*
 * Loading screen for a level: shows its name and, past level 3, a random hint, then loads the
 * scene in the background with activation held back until this menu closes.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

public class MenuLevelLoading : Menu
{
  public string[] hints;
  private MenuManager menuManager;

  public Text labelLevelName;
  public Text labelHint;

  public string levelName;
  public string levelReadableName;
  public int levelIndex;

  private AsyncOperation async;

  public CanvasGroup backgroundCanvasGroup;
  public float backgroundAlpha = 1.0f;

  public override void Awake()
  {
    base.Awake();

    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
  }

  public override void OnMenuOpen()
  {
    if (levelIndex > 3)
    {
      labelHint.text = hints[UnityEngine.Random.Range(0, hints.Length)];
    }

    base.OnMenuOpen();
    labelLevelName.text = levelReadableName;
  }

  public override void OnMenuOpened()
  {
    base.OnMenuOpened();

    StartCoroutine(LoadLevel());
  }

  public override void OnMenuClosed()
  {
    // Lets the scene held back by LoadLevel activate once this menu has been closed.
    async.allowSceneActivation = true;
  }

  IEnumerator LoadLevel()
  {
    async = Application.LoadLevelAsync(levelName);
    async.allowSceneActivation = false;
    // With activation held, Unity's load progress stops at 0.9, so waiting for 0.8 ends once
    // loading is essentially done.
    while (async.progress < 0.8f)
    {
      yield return null;
    }
    menuManager.ShowMenu(null); // This will pop this menu
    GameEngineAudio.Instance.SetBackGroundMusicVolume(0.3f, 1.0f);
  }

  public override void Update()
  {
    base.Update();
    backgroundCanvasGroup.alpha = backgroundAlpha;
  }
}
