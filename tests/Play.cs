using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The stand-in's engine state is shared: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the start's own scenes and typed commands, from a fresh profile.</summary>
static class Play
{
  public static void Menu()
  {
    Fresh();
    Engine.LoadScene("Loading");
    while (Application.loadedLevelName != "Menu") Engine.Frame();
  }

  public static void Level()
  {
    Fresh();
    Engine.LoadScene("Level_1");
  }

  private static void Fresh()
  {
    Scenes.Register();
    PlayerProfile.Instance = new PlayerProfile();
    Time.timeScale = 1;
    Engine.quit = false;
    GameEngineAudio.Instance.muteAllAudio = false;
  }

  /// <summary>Each line as typed at the start, with the frame that it falls in.</summary>
  public static void Do(params string[] lines)
  {
    foreach (string line in lines)
    {
      Program.Execute(line);
      Engine.Frame();
    }
  }

  /// <summary>Plays frames until the condition holds, for at most that many seconds.</summary>
  public static bool Until(Func<bool> condition, float seconds)
  {
    for (int i = 0; i < seconds / 0.02f && !condition(); i++) Engine.Frame();
    return condition();
  }

  public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
  public static bool Active(string name) => GameObject.Find(name) != null;
  public static Lemming[] Walkers => Engine.Live<Lemming>().ToArray();
  public static Game Game => Get<Game>("Game");

  /// <summary>The level's first walker, landed after its spawn, then put at x, y.</summary>
  public static Lemming Walker(float x, float y)
  {
    Level();
    Do("wait 1.5");
    Lemming lemming = Walkers[0];
    lemming.transform.position = new Vector3(x, y);
    return lemming;
  }
}
