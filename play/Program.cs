// The host example: does Unity's part for the scripts. It builds the scenes (Scenes.cs), loads Intro, runs the frame
// loop and reads typed commands: wait S | tap Type.Method [arg] | screen | quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	public static void Main()
	{
		Scenes.Register();
		Engine.LoadScene("Intro");
		int shown = 0;
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
			if (words.Length == 0)
			{
				continue;
			}
			if (words[0] == "quit")
			{
				break;
			}
			if (words[0] == "wait" && words.Length > 1)
			{
				Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
			}
			else if (words[0] == "tap" && words.Length > 1)
			{
				Tap(words[1], words.Length > 2 ? words[2] : null);
				Engine.Step();
			}
			else if (words[0] == "screen")
			{
				PrintScreen();
			}
			else
			{
				Console.WriteLine("commands: wait S | tap Type.Method [arg] | screen | quit");
			}
			// What the stand-ins recorded (dialogs, ads, purchases, analytics, cloud, share); sounds are left out.
			for (; shown < Engine.Records.Count; shown++)
			{
				if (!Engine.Records[shown].StartsWith("Sound"))
				{
					Console.WriteLine(Engine.Records[shown]);
				}
			}
		}
	}

	// What a tap on a button, toggle or list does in NGUI: the handler runs on the active component of that type.
	public static void Tap(string handler, string arg)
	{
		int dot = handler.LastIndexOf('.');
		string typeName = handler.Substring(0, Math.Max(dot, 0));
		string methodName = handler.Substring(dot + 1);
		Type type = typeof(GameManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName);
		Object target = type == null ? null : Object.FindObjectOfType(type);
		MethodInfo method = type == null ? null : type.GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance);
		if (!target || method == null)
		{
			Console.WriteLine("no active " + handler);
			return;
		}
		GameObject control = arg == null ? null : GameObject.Find(arg);
		UIToggle toggle = control ? control.GetComponent<UIToggle>() : null;
		UIButton button = control ? control.GetComponent<UIButton>() : null;
		if ((toggle && !toggle.enabled) || (button && (!button.enabled || !button.isEnabled)))
		{
			// NGUI ignores a tap on a disabled control.
			Console.WriteLine(arg + " is disabled");
			return;
		}
		try
		{
			if (toggle)
			{
				// A tap flips the toggle; NGUI then runs the handlers it lists.
				toggle.value = !toggle.value;
				if (toggle.onChange != null && toggle.onChange.Contains(handler))
				{
					return;
				}
			}
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			for (int i = 0; i < args.Length; i++)
			{
				Type p = parameters[i].ParameterType;
				if (p == typeof(GameObject))
				{
					args[i] = control;
				}
				else if (p == typeof(UIPopupList))
				{
					UIPopupList list = ((Component)target).GetComponentInChildren<UIPopupList>();
					// Choosing an item sets the list's value; NGUI then runs the handlers it lists.
					list.value = arg;
					if (list.onChange != null && list.onChange.Contains(handler))
					{
						return;
					}
					args[i] = list;
				}
				else if (arg != null)
				{
					args[i] = Convert.ChangeType(arg, p, CultureInfo.InvariantCulture);
				}
				else
				{
					args[i] = parameters[i].HasDefaultValue ? parameters[i].DefaultValue : null;
				}
			}
			method.Invoke(target, args);
		}
		catch (Exception e)
		{
			Exception inner = e is TargetInvocationException ? e.InnerException : e;
			Engine.Errors.Add(inner.GetType().Name + ": " + inner.Message);
			Console.WriteLine("Exception: " + Engine.Errors[Engine.Errors.Count - 1]);
		}
	}

	public static void PrintScreen()
	{
		Console.WriteLine("Scene: " + Application.loadedLevelName);
		foreach (UILabel label in Object.FindObjectsOfType<UILabel>())
		{
			if (label.enabled)
			{
				Console.WriteLine(label.name + ": " + label.text);
			}
		}
	}
}
