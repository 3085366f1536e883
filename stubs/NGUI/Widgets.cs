// Stand-in for NGUI: widgets, toggles and popup lists that hold their values and call their handlers.
using System;
using System.Reflection;
using UnityEngine;

public class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100, height = 100;
	public Vector2 localSize { get { return new Vector2(width, height); } }
}

public class UIBasicSprite : UIWidget
{
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIPanel : UIRect
{
	public int depth;
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIButtonColor : UIWidgetContainer
{
}

public class UIButton : UIButtonColor
{
	public bool isEnabled = true;
	public string normalSprite;
}

public class UIProgressBar : UIWidgetContainer
{
	public float value = 1f;
}

public class UITable : UIWidgetContainer
{
}

public class UIToggle : UIWidgetContainer
{
	public bool startsActive;
	public int group;
	public string[] onChange;
	bool isOn, isSet;

	public bool value { get { return isSet ? isOn : startsActive; } set { Set(value, true); } }

	// As NGUI, a toggle announces its starting state when it starts: one that starts on runs its handlers.
	void Start()
	{
		if (!isSet && startsActive) EventDelegate.Execute(this, onChange, true);
	}

	public void Set(bool state, bool notify)
	{
		if (value == state) return;
		// As in NGUI, the partners of the group go off (and notify) before this one turns on.
		if (state && group != 0)
			foreach (UIToggle t in FindObjectsOfType<UIToggle>())
				if (t != this && t.group == group) t.Set(false, true);
		isOn = state;
		isSet = true;
		if (notify) EventDelegate.Execute(this, onChange, state);
	}
}

// NGUI's scale tween, as a popup opens: once started it grows its object from nothing to full size over `duration`
// seconds of game time, then runs its onFinished handlers.
public class TweenScale : MonoBehaviour
{
	public float duration = 1f;
	public string[] onFinished;
	float factor;

	void Update()
	{
		factor = Math.Min(1f, factor + Time.deltaTime / duration);
		transform.localScale = Vector3.one * factor;
		if (factor < 1f) return;
		enabled = false;
		EventDelegate.Execute(this, onFinished, null);
	}
}

public class UIPopupList : UIWidgetContainer
{
	public string[] items;
	public string[] onChange;
	[SerializeField] protected string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (value != null) EventDelegate.Execute(this, onChange, value);
		}
	}
}

// Runs "Type.Method" handlers: the nearest ancestor-or-self with a Type component, else the active one in the scene.
static class EventDelegate
{
	internal static void Execute(Component source, string[] handlers, object value)
	{
		if (handlers == null) return;
		foreach (string h in handlers)
		{
			int dot = h.LastIndexOf('.');
			Type type = null;
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				type = type ?? a.GetType(h.Substring(0, Math.Max(dot, 0)));
			MethodInfo m = type == null ? null : type.GetMethod(h.Substring(dot + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (m == null) throw new MissingMethodException(source.name + " onChange: " + h);
			Component target = null;
			for (Transform t = source.transform; t && !target; t = t.parent) target = t.gameObject.GetComponent(type);
			if (!target) target = UnityEngine.Object.FindObjectOfType(type) as Component;
			if (!target) continue;
			object[] given = { value, source, source.gameObject };
			object[] args = Array.ConvertAll(m.GetParameters(), p => Array.Find(given, p.ParameterType.IsInstanceOfType));
			m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}
}
