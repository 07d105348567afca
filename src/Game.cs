using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The level's controller on the object named Game. Counts the walkers saved and out; once every
/// walker is spawned and out, the stars are kept and the level map opens.
/// </summary>
public class Game : MonoBehaviour
{
    public Global global;
    public LemmingsManager lemmingsManager;
    public MenuPause menuPause;
    public int lemmingsSaved;
    public int lemmingsOut;
    private HashSet<Lemming> lemmingsCountedOut = new HashSet<Lemming>();

    public void OnLemmingsGoalReached(Lemming lemming, bool required)
    {
        if (required) lemmingsSaved++;
    }

    public void OnLemmingsDeactivate(Lemming lemming)
    {
        // Each walker counts out once, however often it is reported.
        if (!lemmingsCountedOut.Add(lemming)) return;
        lemmingsOut++;

        if (lemmingsManager.lemmingsToSpawn <= 0 && lemmingsOut >= lemmingsManager.lemmingsSpawned)
        {
            EndLevel();
        }
    }

    private void EndLevel()
    {
        // All saved gives 3 stars, rounded down: 2 of 3 saved give 2.
        int stars = 3 * lemmingsSaved / lemmingsManager.lemmingsSpawned;

        PlayerProfile profile = PlayerProfile.Instance;
        profile.SetLevelStars(Application.loadedLevelName, stars);
        profile.lastPlayedLevel = Application.loadedLevelName;
        profile.returnedFromGame = true;
        profile.returnToMenuAfterGame = "MenuLevel";
        Application.LoadLevel("Menu");
    }

    /// <summary>
    /// What the level's pause button calls.
    /// </summary>
    public void Pause()
    {
        Time.timeScale = 0.0f;
        global.menuManager.PushMenu(menuPause);
    }

    public void Resume()
    {
        Time.timeScale = 1.0f;
    }
}
