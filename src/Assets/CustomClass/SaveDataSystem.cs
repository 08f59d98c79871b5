/*
 * Default system settings and input bindings: a fullscreen flag, music and effect volumes at 1.0,
 * a 1280x720 resolution, graphics quality 1, and one keyboard and one joystick binding set. Each
 * class is marked Serializable so serializers can store it. The binding objects are created in
 * field initializers, so a new SaveDataSystem never has null bindings.
 */
using UnityEngine;
using System;

[Serializable]
public class SaveDataSystem{

	public bool fullScreen;
    public float musicVol = 1.0f;
    public float sfxVol = 1.0f;
    public Vector2 resolution = new Vector2( 1280, 720 );
    public int graphicQuality  = 1;

    public SaveDataKeyboard keyboard = new SaveDataKeyboard();
    public SaveDataJoystick joystick = new SaveDataJoystick();
}

/// <summary>
///  Holds save data for keyboard
/// </summary>
///
[Serializable]
public class SaveDataKeyboard{

    /// <summary>
    /// Keyboard defaults put movement on WASD, four attacks on the arrow keys and the elements on
    /// number keys 1-4.
    /// </summary>
    public KeyCode left     = KeyCode.A;
    public KeyCode right    = KeyCode.D;
    public KeyCode up       = KeyCode.W;
    public KeyCode down     = KeyCode.S;
    public KeyCode jump     = KeyCode.Space;
    public KeyCode roll     = KeyCode.LeftShift;
    public KeyCode attack0  = KeyCode.LeftArrow;
    public KeyCode attack1  = KeyCode.DownArrow;
    public KeyCode attack2  = KeyCode.RightArrow;
    public KeyCode attack3  = KeyCode.UpArrow;
    public KeyCode support1 = KeyCode.Q;
    public KeyCode support2 = KeyCode.E;
    public KeyCode element1 = KeyCode.Alpha1;
    public KeyCode element2 = KeyCode.Alpha2;
    public KeyCode element3 = KeyCode.Alpha3;
    public KeyCode element4 = KeyCode.Alpha4;
}

/// <summary>
///  Holds save data for joystick/gamepad
/// </summary>
///
[Serializable]
public class SaveDataJoystick{

    /// <summary>
    /// Joystick bindings use OuyaSDK button ids. Unlike the keyboard set, this one has three
    /// attacks plus a dash and no direction entries.
    /// </summary>
    public OuyaSDK.KeyEnum jump     = OuyaSDK.KeyEnum.BUTTON_O;
    public OuyaSDK.KeyEnum attack0  = OuyaSDK.KeyEnum.BUTTON_U;
    public OuyaSDK.KeyEnum attack1  = OuyaSDK.KeyEnum.BUTTON_Y;
    public OuyaSDK.KeyEnum attack2  = OuyaSDK.KeyEnum.BUTTON_A;
    public OuyaSDK.KeyEnum roll     = OuyaSDK.KeyEnum.BUTTON_LT;
    public OuyaSDK.KeyEnum dash     = OuyaSDK.KeyEnum.BUTTON_RT;
    public OuyaSDK.KeyEnum support1 = OuyaSDK.KeyEnum.BUTTON_LB;
    public OuyaSDK.KeyEnum support2 = OuyaSDK.KeyEnum.BUTTON_RB;
    public OuyaSDK.KeyEnum element1 = OuyaSDK.KeyEnum.BUTTON_DPAD_LEFT;
    public OuyaSDK.KeyEnum element2 = OuyaSDK.KeyEnum.BUTTON_DPAD_UP;
    public OuyaSDK.KeyEnum element3 = OuyaSDK.KeyEnum.BUTTON_DPAD_RIGHT;
    public OuyaSDK.KeyEnum element4 = OuyaSDK.KeyEnum.BUTTON_DPAD_DOWN;
}
