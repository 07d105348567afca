using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// A dialog with two buttons, made from a prefab and pushed over the current menu. Each button
/// closes it, then calls its callback.
/// </summary>
public class Dialog : Menu
{
  public Text labelHeader;
  public Text labelTitle;
  public Text labelText;
  public Text labelButtonLeft;
  public Text labelButtonRight;
  public GameObject panelButtonRight;

  public UnityAction onLeftButton;
  public UnityAction onRightButton;

  private MenuManager menuManager;

  public override void Awake()
  {
    base.Awake();

    menuManager = GameObject.Find("MenuManager").GetComponent<MenuManager>();
  }

  public void OnLeftButtonClicked()
  {
    Close(onLeftButton);
  }

  public void OnRightButtonClicked()
  {
    Close(onRightButton);
  }

  private void Close(UnityAction callback)
  {
    GameEngineAudio.Instance.Click();
    menuManager.PopMenu();
    Destroy(gameObject);
    if (callback != null)
    {
      callback();
    }
  }
}
