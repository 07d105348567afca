using UnityEngine;

/// <summary>
/// Holds the level's menu manager.
/// </summary>
public class Global : MonoBehaviour
{
    public MenuManager menuManager;
}
