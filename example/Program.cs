using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part. Loads the Loading scene, plays frames until the Menu shows,
/// then reads typed commands ("wait S", "NAME[#K] METHOD [ARG ...]"), plays the frame that a tap
/// falls in, and prints the state after each.
/// </summary>
public static class Program
{
  public static void Main()
  {
    Scenes.Register();
    Engine.LoadScene("Loading");
    for (int i = 0; i < 500 && Application.loadedLevelName != "Menu"; i++) Engine.Frame();
    Console.Write(State());

    string line;
    while (!Engine.quit && (line = Console.ReadLine()) != null)
    {
      if (line.Trim().Length == 0) continue;
      Console.WriteLine("> " + line);
      Execute(line);
      Engine.Frame();
      Console.Write(State());
    }
  }

  /// <summary>
  /// Plays S seconds, or calls a public method on the K-th active object of that name, on its first
  /// component that has it, as a wired button or tap would.
  /// </summary>
  public static void Execute(string line)
  {
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words[0] == "wait")
    {
      Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
      return;
    }

    string[] target = words[0].Split('#');
    int k = target.Length > 1 ? int.Parse(target[1]) : 1;
    GameObject g = Engine.Live<Transform>().Select(t => t.gameObject).Where(o => o.name == target[0]).ElementAtOrDefault(k - 1);
    if (g == null)
    {
      Console.WriteLine("unknown object: " + words[0]);
      return;
    }
    string[] args = words.Skip(2).ToArray();
    foreach (Component c in g.GetComponents<Component>())
    {
      MethodInfo m = c.GetType().GetMethods().FirstOrDefault(x => x.Name == words.ElementAtOrDefault(1) && x.GetParameters().Length >= args.Length);
      if (m == null) continue;
      try
      {
        m.Invoke(c, m.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.HasDefaultValue ? p.DefaultValue : null).ToArray());
      }
      catch (Exception e)
      {
        Console.WriteLine("error: " + (e.InnerException ?? e).Message);
      }
      return;
    }
    Console.WriteLine("unknown method: " + words[0] + " " + words.ElementAtOrDefault(1));
  }

  private static object Convert(string arg, Type type)
  {
    if (type.IsEnum) return Enum.Parse(type, arg, true);
    if (typeof(Component).IsAssignableFrom(type)) return GameObject.Find(arg)?.GetComponent(type);
    return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
  }

  public static string State()
  {
    StringBuilder s = new StringBuilder();
    s.AppendLine("scene " + Application.loadedLevelName + " | menus: " + string.Join(", ", Engine.Live<GameEngineMenu>().Select(m => m.name)));
    foreach (Text t in Engine.Live<Text>()) s.AppendLine("text " + t.name + ": " + t.text.Replace("\n", "\\n"));
    foreach (TMP_Text t in Engine.Live<TMP_Text>()) s.AppendLine("text " + t.name + ": " + t.text);
    foreach (Lemming l in Engine.Live<Lemming>())
    {
      s.AppendLine(FormattableString.Invariant($"walker {l.name} x={l.transform.position.x:0.00} y={l.transform.position.y:0.00} {l.ability} {l.GetComponent<Animator>().lastTrigger}"));
    }
    GameEngineAudio audio = GameEngineAudio.Instance;
    s.AppendLine(FormattableString.Invariant($"music playing={audio.backgroundMusicPlaying} volume={audio.backgroundMusicVolume} muted={audio.muteAllAudio}"));
    Game game = GameObject.Find("Game")?.GetComponent<Game>();
    if (game != null) s.AppendLine("level saved=" + game.lemmingsSaved + " out=" + game.lemmingsOut);
    return s.ToString();
  }
}
