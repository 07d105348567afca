using UnityEngine;

/// <summary>
/// The menu backgrounds: the main menu's own and the one behind every other menu.
/// </summary>
public class Background : MonoBehaviour
{
  public GameObject backgroundMain;
  public GameObject background;
}
