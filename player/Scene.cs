// Host example: does the engine's part for the game's scripts (scene set-up, pointer input, screen listing).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scene
{
	/// <summary>
	/// Sets the screen, data folder and endpoint, then builds the scene as the editor would: the main
	/// camera, the atlas and font objects, and the started component with its UIAtlas/UIFont fields wired.
	/// </summary>
	public static Component Load(string component, string endpoint, string data_path, int width = 720, int height = 1280)
	{
		Host.SetScreen(width, height);
		Host.PersistentDataPath = data_path;
		application.endpoint = endpoint;

		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		UIAtlas atlas = new GameObject("AtlasGame").AddComponent<UIAtlas>();
		UIFont font = new GameObject("FontGame").AddComponent<UIFont>();

		Type type = typeof(PMManager).Assembly.GetType(component);
		if (type == null) throw new ArgumentException("no component " + component);
		GameObject go = new GameObject(component);
		go.SetActive(false);
		Component started = go.AddComponent(type);
		foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType == typeof(UIAtlas)) field.SetValue(started, atlas);
			if (field.FieldType == typeof(UIFont)) field.SetValue(started, font);
		}
		if (started is LanguageSelection)
		{
			// As its scene holds it: a UI camera at a pixel a unit, the popup's box and selection label, and
			// a Localization with the project's language files.
			GameObject ui = new GameObject("UI Camera");
			ui.AddComponent<Camera>().orthographicSize = height / 2f;
			ui.AddComponent<UICamera>();
			go.AddComponent<BoxCollider>().size = new Vector3(300f, 80f, 1f);
			UIPopupList popup = go.GetComponent<UIPopupList>();
			popup.textLabel = new GameObject("Label").AddComponent<UILabel>();
			popup.textLabel.transform.parent = go.transform;
			new GameObject("Localization").AddComponent<Localization>().languages =
				new[] { Resources.Load<TextAsset>("Dictionary/English"), Resources.Load<TextAsset>("Dictionary/Japanese") };
		}
		go.SetActive(true);
		return started;
	}

	static int height { get { return Screen.height; } }

	public static void Tap(float x, float y)
	{
		Host.MousePosition = new Vector3(x, height - y, 0);
		Host.MouseDown = true;
		Host.Frame();
		Host.MouseDown = false;
		Host.Frame();
	}

	public static void Swipe(float x1, float y1, float x2, float y2, int steps = 5)
	{
		Host.MousePosition = new Vector3(x1, height - y1, 0);
		Host.MouseDown = true;
		Host.Frame();
		for (int i = 1; i <= steps; i++)
		{
			Host.MousePosition = new Vector3(x1 + (x2 - x1) * i / steps, height - (y1 + (y2 - y1) * i / steps), 0);
			Host.Frame();
		}
		Host.MouseDown = false;
		Host.Frame();
	}

	public static List<string> ActivePanels()
	{
		GameObject root = GameObject.Find("UI Panel Root (2D)");
		List<string> names = new List<string>();
		if (root == null) return names;
		foreach (Transform child in root.transform)
		{
			if (child.gameObject.activeSelf) names.Add(child.name);
		}
		return names;
	}

	/// <summary>
	/// The renderer's plain stand-in: each visible label, sprite, button and popup list, top to bottom, in the
	/// screen coordinates that Tap takes (pixels, origin top-left).
	/// </summary>
	public static List<string> Describe()
	{
		List<string> lines = new List<string>();
		lines.Add("panels: " + string.Join(", ", ActivePanels()));
		UICamera ui = Host.AllObjects().Select(o => o.GetComponent<UICamera>()).FirstOrDefault(c => c != null);
		Camera cam = ui != null ? ui.GetComponent<Camera>() : Camera.main;
		if (cam == null) return lines;
		List<KeyValuePair<Vector2, string>> items = new List<KeyValuePair<Vector2, string>>();
		foreach (GameObject go in Host.AllObjects().Where(o => o.activeInHierarchy))
		{
			Vector3 p = cam.WorldToScreenPoint(go.transform.position);
			Vector2 at = new Vector2(Mathf.Round(p.x), Mathf.Round(height - p.y));
			if (at.x < 0 || at.y < 0 || at.x > Screen.width || at.y > height) continue;
			UILabel label = go.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
				items.Add(new KeyValuePair<Vector2, string>(at, string.Format("label \"{0}\" at {1},{2}", label.text.Replace("\n", "\\n"), at.x, at.y)));
			UISprite sprite = go.GetComponent<UISprite>();
			if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
				items.Add(new KeyValuePair<Vector2, string>(at, string.Format("sprite {0} at {1},{2}", sprite.spriteName, at.x, at.y)));
			BoxCollider box = go.GetComponent<BoxCollider>();
			if (box != null && box.enabled && !go.name.StartsWith("_") && go.name != "frame")
			{
				Vector3 min = cam.WorldToScreenPoint(box.bounds.min);
				Vector3 max = cam.WorldToScreenPoint(box.bounds.max);
				Vector2 top_left = new Vector2(Mathf.Round(min.x), Mathf.Round(height - max.y));
				UILabel text = go.GetComponentInChildren<UILabel>();
				items.Add(new KeyValuePair<Vector2, string>(top_left, string.Format("{0} \"{1}\" rect {2},{3} {4}x{5}",
					go.GetComponent<UIPopupList>() != null ? "popup" : "button", text != null ? text.text : go.name, top_left.x, top_left.y, Mathf.Round(max.x - min.x), Mathf.Round(max.y - min.y))));
			}
		}
		lines.AddRange(items.OrderBy(i => i.Key.y).ThenBy(i => i.Key.x).Select(i => i.Value));
		foreach (string gui in Host.GuiLabels) lines.Add("gui \"" + gui + "\"");
		return lines;
	}
}
