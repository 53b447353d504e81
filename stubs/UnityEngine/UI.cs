// Stand-in for Unity's UI (Canvas, CanvasGroup, UnityEngine.UI Image, Text, Shadow, Button, CanvasScaler): state only, nothing drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Canvas : Behaviour
	{
		public Camera worldCamera;
		public Canvas rootCanvas
		{
			get
			{
				Canvas root = this;
				for (Transform t = transform.parent; t != null; t = t.parent) root = t.GetComponent<Canvas>() ?? root;
				return root;
			}
		}
	}
	public class CanvasGroup : Component { public float alpha = 1f; }
	public class CanvasRenderer : Component { }
}

namespace UnityEngine.UI
{
	public class CanvasScaler : Behaviour { }

	public class Graphic : Behaviour { public Color color = Color.white; }

	public class Image : Graphic { public float fillAmount = 1f; }

	public class Text : Graphic
	{
		public const float characterWidth = 0.5f;
		public string text = string.Empty;
		public int fontSize = 14;
		/// <summary>
		/// preferredWidth here is only text length times font size times 0.5, so "abcd" at size 14
		/// gives 28; Unity measures the font's glyphs instead.
		/// </summary>
		public float preferredWidth => text.Length * fontSize * characterWidth;
	}

	public class Shadow : Behaviour { }

	public class Button : Behaviour
	{
		public class ButtonClickedEvent
		{
			readonly List<Action> mListeners = new List<Action>();
			public void AddListener(Action call) => mListeners.Add(call);
			public void Invoke() { foreach (Action a in mListeners.ToArray()) a(); }
		}
		public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
	}
}
