// Stand-in for Unity's UI (namespaces UnityEngine.UI and UnityEngine.Events) and TextMesh Pro
// (namespace TMPro): texts, images, buttons and scroll views as plain state. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
  public delegate void UnityAction();

  public class UnityEvent
  {
    private readonly List<UnityAction> listeners = new List<UnityAction>();
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void Invoke() => listeners.ForEach(l => l());
  }
}

namespace UnityEngine.UI
{
  public class Graphic : Behaviour
  {
    public Color color = Color.white;
    public RectTransform rectTransform => transform as RectTransform;
  }

  public class Text : Graphic
  {
    public string text = string.Empty;
  }

  public class Image : Graphic
  {
  }

  public class Button : Behaviour
  {
    public UnityEvent onClick = new UnityEvent();
  }

  public class ScrollRect : Behaviour
  {
    public RectTransform content;
  }
}

namespace TMPro
{
  public class TMP_Text : UnityEngine.UI.Graphic
  {
    public string text = string.Empty;
  }

  public class TextMeshPro : TMP_Text
  {
  }

  public class TextMeshProUGUI : TMP_Text
  {
  }
}
