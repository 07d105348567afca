/*
 * Base class for the game's menus; each lifecycle override here only forwards to GameEngineMenu's
 * own handler.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The main menu
/// </summary>
public class Menu : GameEngineMenu
{
  public Menu()
  {

  }

  public override void OnMenuShow()
  {
    base.OnMenuShow();
  }

  public override void OnMenuOpen()
  {
    base.OnMenuOpen();
  }

  public override void OnMenuClose()
  {
    base.OnMenuClose();
  }
}
