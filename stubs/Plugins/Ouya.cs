// Stand-in of the OUYA Unity plugin (OuyaSDK, OuyaInputManager, OuyaGameObject): controllers are fed by the host through SetButton/SetAxis.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class OuyaSDK
{
	public enum OuyaPlayer
	{
		none = 0, player1 = 1, player2 = 2, player3 = 3, player4 = 4, player5 = 5, player6 = 6,
		player7 = 7, player8 = 8, player9 = 9, player10 = 10, player11 = 11
	}

	// Android key codes of the OUYA controller.
	public enum KeyEnum
	{
		NONE = 0,
		BUTTON_DPAD_UP = 19,
		BUTTON_DPAD_DOWN = 20,
		BUTTON_DPAD_LEFT = 21,
		BUTTON_DPAD_RIGHT = 22,
		BUTTON_DPAD_CENTER = 23,
		BUTTON_O = 96,
		BUTTON_A = 97,
		BUTTON_U = 99,
		BUTTON_Y = 100,
		BUTTON_LB = 102,
		BUTTON_RB = 103,
		BUTTON_LT = 104,
		BUTTON_RT = 105,
		BUTTON_L3 = 106,
		BUTTON_R3 = 107,
		BUTTON_START = 108,
		BUTTON_SELECT = 109,
		BUTTON_SYSTEM = 3,
		AXIS_LSTICK_X = 200,
		AXIS_LSTICK_Y = 201,
		AXIS_RSTICK_X = 202,
		AXIS_RSTICK_Y = 203
	}

	public enum InputAction
	{
		None,
		KeyDown,
		KeyUp,
		GenericMotionEvent,
		TouchEvent,
		TrackballEvent
	}
}

public class OuyaInputManager : MonoBehaviour
{
	public static class OuyaButtonEvent
	{
		public delegate void ButtonEventHandler(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum button, OuyaSDK.InputAction buttonState);

		static event ButtonEventHandler buttonPressed;

		public static void addButtonEventListener(ButtonEventHandler handler)
		{
			buttonPressed += handler;
		}

		public static void removeButtonEventListener(ButtonEventHandler handler)
		{
			buttonPressed -= handler;
		}

		public static void buttonEvent(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum button, OuyaSDK.InputAction buttonState)
		{
			if (buttonPressed != null)
				buttonPressed(player, button, buttonState);
		}
	}

	static readonly List<OuyaSDK.OuyaPlayer> devices = new List<OuyaSDK.OuyaPlayer>();
	static readonly Dictionary<OuyaSDK.OuyaPlayer, Dictionary<string, float>> axes = new Dictionary<OuyaSDK.OuyaPlayer, Dictionary<string, float>>();
	static readonly Dictionary<OuyaSDK.OuyaPlayer, Dictionary<OuyaSDK.KeyEnum, float>> held = new Dictionary<OuyaSDK.OuyaPlayer, Dictionary<OuyaSDK.KeyEnum, float>>();

	// The controllers the host has fed, in player order.
	public static List<OuyaSDK.OuyaPlayer> GetDevices()
	{
		return new List<OuyaSDK.OuyaPlayer>(devices);
	}

	// axisName: "LX", "LY", "RX", "RY", "LT", "RT".
	public static float GetAxis(string axisName, OuyaSDK.OuyaPlayer player)
	{
		Dictionary<string, float> values;
		float v;
		if (axes.TryGetValue(player, out values) && values.TryGetValue(axisName, out v))
			return v;
		return 0f;
	}

	// Called by the host: a controller button goes down or up; listeners get KeyDown/KeyUp.
	public static void SetButton(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum key, bool down)
	{
		Touch(player);
		Dictionary<OuyaSDK.KeyEnum, float> keys = held[player];
		if (down == keys.ContainsKey(key))
			return;
		if (down)
			keys[key] = Time.realtimeSinceStartup;
		else
			keys.Remove(key);
		OuyaButtonEvent.buttonEvent(player, key, down ? OuyaSDK.InputAction.KeyDown : OuyaSDK.InputAction.KeyUp);
	}

	// Called by the host: a stick or trigger axis takes a value in -1..1.
	public static void SetAxis(OuyaSDK.OuyaPlayer player, string axisName, float value)
	{
		Touch(player);
		axes[player][axisName] = Mathf.Clamp(value, -1f, 1f);
	}

	public static void SetAxis(OuyaSDK.OuyaPlayer player, OuyaSDK.KeyEnum axis, float value)
	{
		string axisName = AxisName(axis);
		if (axisName == null)
		{
			Debug.LogWarning("OuyaInputManager: " + axis + " is not an axis");
			return;
		}
		SetAxis(player, axisName, value);
	}

	static string AxisName(OuyaSDK.KeyEnum axis)
	{
		switch (axis)
		{
			case OuyaSDK.KeyEnum.AXIS_LSTICK_X: return "LX";
			case OuyaSDK.KeyEnum.AXIS_LSTICK_Y: return "LY";
			case OuyaSDK.KeyEnum.AXIS_RSTICK_X: return "RX";
			case OuyaSDK.KeyEnum.AXIS_RSTICK_Y: return "RY";
			case OuyaSDK.KeyEnum.BUTTON_LT: return "LT";
			case OuyaSDK.KeyEnum.BUTTON_RT: return "RT";
		}
		return null;
	}

	static void Touch(OuyaSDK.OuyaPlayer player)
	{
		if (!devices.Contains(player))
		{
			devices.Add(player);
			devices.Sort();
			axes[player] = new Dictionary<string, float>();
			held[player] = new Dictionary<OuyaSDK.KeyEnum, float>();
		}
		// The plugin's object relays the controller's key repeats.
		if (OuyaGameObject.Singleton == null)
			Debug.LogWarning("OuyaInputManager: no OuyaGameObject");
	}

	// Key repeat of held buttons, as Android sends it (first after 0.5 s, then every 0.05 s, real time).
	internal static void RepeatHeldButtons()
	{
		const float repeatDelay = 0.5f;
		const float repeatRate = 0.05f;
		float now = Time.realtimeSinceStartup;
		foreach (OuyaSDK.OuyaPlayer player in devices.ToArray())
		{
			Dictionary<OuyaSDK.KeyEnum, float> keys = held[player];
			foreach (OuyaSDK.KeyEnum key in new List<OuyaSDK.KeyEnum>(keys.Keys))
			{
				float since;
				if (!keys.TryGetValue(key, out since) || now - since < repeatDelay)
					continue;
				keys[key] = now - repeatDelay + repeatRate;
				OuyaButtonEvent.buttonEvent(player, key, OuyaSDK.InputAction.KeyDown);
			}
		}
	}
}

public class OuyaGameObject : MonoBehaviour
{
	static OuyaGameObject singleton;

	// Held buttons send repeated KeyDown events while this is on (menus); the game turns it off in play.
	public bool allowRepeat = true;

	public static OuyaGameObject Singleton
	{
		get
		{
			if (singleton == null)
			{
				singleton = FindObjectOfType<OuyaGameObject>();
				if (singleton == null)
				{
					GameObject go = new GameObject("OuyaGameObject");
					singleton = go.AddComponent<OuyaGameObject>();
				}
			}
			return singleton;
		}
	}

	void Awake()
	{
		if (singleton == null)
			singleton = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (singleton == this)
			singleton = null;
	}

	void Update()
	{
		if (allowRepeat && singleton == this)
			OuyaInputManager.RepeatHeldButtons();
	}
}
