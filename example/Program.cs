// The start: does Unity's part. It builds the Menu and Gameplay scenes' objects in code, runs the
// frames, turns the commands read from standard input into taps and button presses, and prints the
// screen as text after each.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	const float FrameTime = 0.02f;

	public static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			Application.platform = System.Enum.Parse<RuntimePlatform>(args[0]);
		}
		Register();
		Application.LoadLevel("Menu");
		EngineLoop.Frame(FrameTime);
		PrintScreen();
		string line;
		while ((line = System.Console.ReadLine()) != null)
		{
			Command(line);
			PrintScreen();
		}
	}

	public static void Register()
	{
		Application.levels["Menu"] = BuildMenu;
		Application.levels["Gameplay"] = BuildGameplay;
	}

	/// <summary>
	/// "tap X Y", "wait S", or a button: the public method of that name on a script in the scene.
	/// A frame runs after each.
	/// </summary>
	public static void Command(string line)
	{
		string[] words = line.Trim().Split(' ');
		if (words[0] == "tap")
		{
			Vector3 point = new Vector3(float.Parse(words[1]), float.Parse(words[2]), 0);
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			{
				Input.touches = new[] { new Touch(TouchPhase.Began, point) };
			}
			else
			{
				Input.mousePosition = point;
				Input.mouseDown = true;
			}
		}
		else if (words[0] == "wait")
		{
			for (int i = 1; i < float.Parse(words[1]) / FrameTime; i++)
			{
				EngineLoop.Frame(FrameTime);
			}
		}
		else
		{
			MonoBehaviour script = GameObject.all.SelectMany(g => g.GetComponents<MonoBehaviour>()).FirstOrDefault(b => Button(b, words[0]) != null);
			if (script == null)
			{
				System.Console.WriteLine("No button " + words[0] + " in this scene");
				return;
			}
			Button(script, words[0]).Invoke(script, null);
		}
		EngineLoop.Frame(FrameTime);
	}

	static MethodInfo Button(MonoBehaviour script, string name) => script.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

	public static void PrintScreen()
	{
		System.Console.WriteLine("== " + Application.loadedLevelName);
		foreach (GameObject root in GameObject.all.Where(g => g.transform.parent == null))
		{
			PrintObject(root, "");
		}
		foreach (string label in GUI.labels)
		{
			System.Console.WriteLine("GUI: " + label);
		}
	}

	static void PrintObject(GameObject item, string indent)
	{
		if (!item.activeSelf)
		{
			return;
		}
		string line = indent + item.name + " " + item.transform.position;
		if (item.transform.eulerAngles.y != 0)
		{
			line += " y=" + (item.transform.eulerAngles.y % 360).ToString("0");
		}
		UILabel label = item.GetComponent<UILabel>();
		UITexture texture = item.GetComponent<UITexture>();
		line += label ? " \"" + label.text + "\"" : "";
		line += texture && texture.mainTexture ? " [" + texture.mainTexture.name + "]" : "";
		System.Console.WriteLine(line);
		foreach (GameObject child in item.transform.children)
		{
			PrintObject(child, indent + "  ");
		}
	}

	static GameObject Make(string name, float x, float y, float z, GameObject parent = null)
	{
		GameObject item = new GameObject(name);
		item.transform.parent = parent?.transform;
		item.transform.localPosition = new Vector3(x, y, z);
		return item;
	}

	/// <summary>
	/// Sets a script's serialized field, as the editor would.
	/// </summary>
	static void Set(object script, string field, object value)
	{
		script.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(script, value);
	}

	/// <summary>
	/// Vehicles 1 to 4 stand at x = -4.5, -1.5, 1.5 and 4.5 before the camera; at 960x640 that is
	/// screen x = 192, 384, 576 and 768, at y = 320.
	/// </summary>
	public static void BuildMenu()
	{
		Make("Main Camera", 0, 0, -10).AddComponent<Camera>();
		MenuController menu = Make("MenuController", 0, 0, 0).AddComponent<MenuController>();
		for (int i = 1; i <= 4; i++)
		{
			GameObject vehicle = Make("Vehicle-" + i, i * 3 - 7.5f, 0, 0);
			vehicle.AddComponent<Rotate>();
			vehicle.AddComponent<Collider>();
			Set(menu, "vehicle" + i, vehicle.transform);
		}
		GameObject panel = Make("PanelControl", 0, -4, 0);
		Make("Label", 0, 0, 0, panel).AddComponent<UILabel>().text = "Pick a car";
		Make("Button", 0, -1, 0, panel);
		Set(menu, "PanelControl", panel.transform);
	}

	/// <summary>
	/// The cars start at the origin facing +z; the wall stands 40 units ahead.
	/// </summary>
	public static void BuildGameplay()
	{
		GameObject camera = Make("Main Camera", 0, 3, -8);
		camera.AddComponent<Camera>();
		UIController controller = Make("UIController", 0, 0, 0).AddComponent<UIController>();
		controller.cameraCtrl = camera.AddComponent<VehicleCamera>();
		Set(controller, "startPos", Make("StartPos", 0, 0, 0));
		Make("Wall", 0, 0, 40).AddComponent<Collider>().radius = 3;
		for (int i = 1; i <= 4; i++)
		{
			GameObject car = Make("Vehicle-" + i, 0, 0, 0);
			car.SetActive(false);
			car.AddComponent<VehicleControl>();
			car.AddComponent<VehicleGUI>();
			car.AddComponent<Collider>();
			for (int view = 1; view <= 3; view++)
			{
				Make("View-" + view, 0, view, -4 * view, car);
			}
			Set(controller, "vehicle" + i + "Prefab", car);
		}
		foreach (string panel in new[] { "panelMoveForward", "panelMoveBackward", "panelStartMenu", "panelGameOver", "panelPauseGame", "pauseLabel" })
		{
			Set(controller, panel, Make(panel, 0, 0, 0));
		}
		GameObject soundButton = Make("SoundButton", 4, 4, 0);
		soundButton.AddComponent<UITexture>();
		Set(controller, "soundButton", soundButton);
		Set(controller, "soundOn", new Texture { name = "SoundOn" });
		Set(controller, "soundOff", new Texture { name = "SoundOff" });
		GameObject gameOver = GameObject.Find("panelGameOver");
		Set(controller, "ScoreLabel", Make("ScoreLabel", 0, 1, 0, gameOver).AddComponent<UILabel>().gameObject);
		Set(controller, "HighScoreLabel", Make("HighScoreLabel", 0, -1, 0, gameOver).AddComponent<UILabel>().gameObject);
	}
}
