// Stand-in of 2D Toolkit (tk2d, modified: focus*/descriptionTextMesh on tk2dUIToggleButton): sprites, text meshes, sprite animators and the UI items, with no art.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates 2D Toolkit sprites, text meshes, sprite animation and UI controls, with no art behind
/// any of them. Sprites resolve to blank definitions. The animator only advances a frame index. UI
/// items raise their events and SendMessage calls when the host calls SimulateClick, HoverOver or
/// HoverOut. Toggle buttons listen to their tk2dUIItem, and a toggle group turns the other buttons
/// off when one of them turns on.
/// </summary>
public class tk2dSpriteDefinition
{
	public string name;
	public Vector3[] boundsData = new Vector3[] { Vector3.zero, new Vector3(1f, 1f, 0f) };
	public Vector3[] untrimmedBoundsData = new Vector3[] { Vector3.zero, new Vector3(1f, 1f, 0f) };

	public Bounds GetBounds()
	{
		return new Bounds(boundsData[0], boundsData[1]);
	}

	public Bounds GetUntrimmedBounds()
	{
		return new Bounds(untrimmedBoundsData[0], untrimmedBoundsData[1]);
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] protected Color _color = Color.white;
	[SerializeField] protected Vector3 _scale = Vector3.one;
	[SerializeField] protected string _spriteName = "";
	tk2dSpriteDefinition currentSprite;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Vector3 scale
	{
		get { return _scale; }
		set { _scale = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		// A blank definition is built here, named after the current sprite name, and it is rebuilt
		// when that name changes; tk2d instead takes the definition from the sprite collection.
		get
		{
			if (currentSprite == null || currentSprite.name != _spriteName)
			{
				currentSprite = new tk2dSpriteDefinition();
				currentSprite.name = _spriteName;
			}
			return currentSprite;
		}
	}

	// No art: every sprite name is found, the sprite is a blank unit quad.
	public bool SetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName))
			return false;
		_spriteName = spriteName;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _dimensions = new Vector2(50f, 50f);

	public Vector2 dimensions
	{
		get { return _dimensions; }
		set { _dimensions = value; }
	}
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	[SerializeField] Vector2 _clipBottomLeft = Vector2.zero;
	[SerializeField] Vector2 _clipTopRight = Vector2.one;

	public Vector2 clipBottomLeft
	{
		get { return _clipBottomLeft; }
		set { _clipBottomLeft = value; }
	}

	public Vector2 clipTopRight
	{
		get { return _clipTopRight; }
		set { _clipTopRight = value; }
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = Color.white;
	[SerializeField] Color _color2 = Color.white;
	[SerializeField] bool _useGradient = false;
	[SerializeField] int _maxChars = 16;
	string committedText = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public Color color2
	{
		get { return _color2; }
		set { _color2 = value; }
	}

	public bool useGradient
	{
		get { return _useGradient; }
		set { _useGradient = value; }
	}

	public int maxChars
	{
		get { return _maxChars; }
		set { _maxChars = value; }
	}

	// What the mesh shows: the text cut to maxChars.
	public string FormattedText
	{
		get { return _text.Length > _maxChars ? _text.Substring(0, Mathf.Max(0, _maxChars)) : _text; }
	}

	public void Commit()
	{
		committedText = FormattedText;
	}

	void LateUpdate()
	{
		if (committedText != FormattedText)
			Commit();
	}
}

[Serializable]
public class tk2dSpriteAnimationFrame
{
	public int spriteId;
}

[Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, LoopSection, Once, PingPong, RandomFrame, RandomLoop, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30f;
	public WrapMode wrapMode = WrapMode.Once;
}

public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		for (int i = 0; i < clips.Length; ++i)
			if (clips[i].name == name)
				return clips[i];
		return null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField] tk2dSpriteAnimation library;
	public string defaultClipName = "Default";
	[NonSerialized] public System.Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	int currentFrame;
	bool playing;

	public bool Playing { get { return playing; } }
	public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
	public int CurrentFrame { get { return currentFrame; } }
	public tk2dSpriteAnimation Library { get { return library; } set { library = value; } }

	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return library != null ? library.GetClipByName(name) : null;
	}

	public void Play()
	{
		if (currentClip == null)
			Play(defaultClipName);
		else
			Play(currentClip);
	}

	public void Play(string name)
	{
		Play(GetClipByName(name));
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null)
			return;
		if (clip == currentClip && playing)
			return;
		PlayFrom(clip, 0f);
	}

	public void PlayFrom(string name, float clipStartTime = 0f)
	{
		PlayFrom(GetClipByName(name), clipStartTime);
	}

	public void PlayFrom(tk2dSpriteAnimationClip clip, float clipStartTime)
	{
		if (clip == null)
			return;
		currentClip = clip;
		clipTime = clipStartTime * clip.fps;
		currentFrame = Mathf.Clamp((int)clipTime, 0, Mathf.Max(0, clip.frames.Length - 1));
		playing = true;
	}

	public void Stop()
	{
		playing = false;
	}

	protected virtual float DeltaTime
	{
		get { return Time.deltaTime; }
	}

	/// <summary>
	/// Only the frame index moves on here and no sprite is changed, whereas tk2d's animator puts
	/// each frame's sprite onto the sprite component.
	/// </summary>
	void LateUpdate()
	{
		if (!playing || currentClip == null)
			return;

		clipTime += DeltaTime * currentClip.fps;
		int frameCount = currentClip.frames.Length;
		int frame = (int)clipTime;

		// Loop and RandomLoop both step through the frames in order. LoopSection, PingPong,
		// RandomFrame and Single all play once and stop, unlike tk2d, which loops a section,
		// bounces back and forth or picks random frames.
		if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Loop || currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.RandomLoop)
		{
			currentFrame = frameCount > 0 ? frame % frameCount : 0;
			return;
		}

		if (frame >= frameCount)
		{
			currentFrame = Mathf.Max(0, frameCount - 1);
			playing = false;
			if (AnimationCompleted != null)
				AnimationCompleted(this, currentClip);
			return;
		}
		currentFrame = frame;
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public event System.Action OnDown;
	public event System.Action OnUp;
	public event System.Action OnClick;
	public event System.Action OnRelease;
	public event System.Action OnHoverOver;
	public event System.Action OnHoverOut;
	public event System.Action<tk2dUIItem> OnDownUIItem;
	public event System.Action<tk2dUIItem> OnUpUIItem;
	public event System.Action<tk2dUIItem> OnClickUIItem;
	public event System.Action<tk2dUIItem> OnReleaseUIItem;

	public GameObject sendMessageTarget = null;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";
	public bool isHoverEnabled = false;

	bool isPressed;
	bool isHoverOver;

	public bool IsPressed { get { return isPressed; } }

	public tk2dUIItem ParentUIItem
	{
		get
		{
			for (Transform t = transform.parent; t != null; t = t.parent)
			{
				tk2dUIItem item = t.GetComponent<tk2dUIItem>();
				if (item != null)
					return item;
			}
			return null;
		}
	}

	// A press and release over the item, as the mouse would do it (the host's "click PATH").
	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			Debug.LogWarning("tk2dUIItem " + name + " is disabled, click ignored");
			return;
		}
		Press();
		Release(true);
	}

	void Press()
	{
		isPressed = true;
		if (OnDown != null) OnDown();
		if (OnDownUIItem != null) OnDownUIItem(this);
		DoSendMessage(SendMessageOnDownMethodName);
	}

	void Release(bool click)
	{
		if (isPressed)
		{
			isPressed = false;
			if (OnUp != null) OnUp();
			if (OnUpUIItem != null) OnUpUIItem(this);
			DoSendMessage(SendMessageOnUpMethodName);
			if (click)
			{
				if (OnClick != null) OnClick();
				if (OnClickUIItem != null) OnClickUIItem(this);
				DoSendMessage(SendMessageOnClickMethodName);
			}
		}
		if (OnRelease != null) OnRelease();
		if (OnReleaseUIItem != null) OnReleaseUIItem(this);
		DoSendMessage(SendMessageOnReleaseMethodName);
	}

	public void HoverOver()
	{
		if (!isHoverEnabled || isHoverOver)
			return;
		isHoverOver = true;
		if (OnHoverOver != null) OnHoverOver();
	}

	public void HoverOut()
	{
		if (!isHoverOver)
			return;
		isHoverOver = false;
		if (OnHoverOut != null) OnHoverOut();
	}

	void OnDisable()
	{
		if (isPressed)
			Release(false);
		HoverOut();
	}

	void DoSendMessage(string methodName)
	{
		if (sendMessageTarget != null && !string.IsNullOrEmpty(methodName))
			sendMessageTarget.SendMessage(methodName, this, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;

	public GameObject SendMessageTarget
	{
		get { return uiItem != null ? uiItem.sendMessageTarget : null; }
		set { if (uiItem != null) uiItem.sendMessageTarget = value; }
	}

	protected tk2dUIItem FindUIItem()
	{
		if (uiItem == null)
			uiItem = GetComponent<tk2dUIItem>();
		return uiItem;
	}

	public static void ChangeGameObjectActiveStateWithNullCheck(GameObject go, bool isActive)
	{
		if (go != null && go.activeSelf != isActive)
			go.SetActive(isActive);
	}

	protected void DoSendMessage(string methodName, object parameter)
	{
		GameObject target = SendMessageTarget;
		if (target != null && !string.IsNullOrEmpty(methodName))
			target.SendMessage(methodName, parameter, SendMessageOptions.RequireReceiver);
	}
}

public class tk2dUIToggleButton : tk2dUIBaseItemControl
{
	public GameObject offStateGO;
	public GameObject onStateGO;
	public bool activateOnPress = false;
	[SerializeField] bool isOn = true;
	public string SendMessageOnToggleMethodName = "";

	// Modified tk2d: text and keyboard/pad focus neighbours on the button itself.
	public tk2dTextMesh descriptionTextMesh;
	public GameObject focusUp;
	public GameObject focusDown;
	public GameObject focusLeft;
	public GameObject focusRight;

	public event System.Action<tk2dUIToggleButton> OnToggle;

	bool isInToggleGroup;
	tk2dUIItem listenedItem;

	public bool IsOn
	{
		get { return isOn; }
		set
		{
			if (isOn != value)
			{
				isOn = value;
				SetState();
				if (OnToggle != null) OnToggle(this);
			}
		}
	}

	public bool IsInToggleGroup
	{
		get { return isInToggleGroup; }
		set { isInToggleGroup = value; }
	}

	protected virtual void OnEnable()
	{
		Listen();
	}

	protected virtual void Start()
	{
		Listen();
		SetState();
	}

	protected virtual void OnDisable()
	{
		if (listenedItem != null)
		{
			listenedItem.OnClick -= ButtonClick;
			listenedItem.OnDown -= ButtonDown;
			listenedItem = null;
		}
	}

	void Listen()
	{
		if (listenedItem != null || FindUIItem() == null)
			return;
		listenedItem = uiItem;
		listenedItem.OnClick += ButtonClick;
		listenedItem.OnDown += ButtonDown;
	}

	void ButtonClick()
	{
		if (!activateOnPress) ButtonToggle();
	}

	void ButtonDown()
	{
		if (activateOnPress) ButtonToggle();
	}

	public void ButtonToggle()
	{
		if (!isOn || !isInToggleGroup)
		{
			isOn = !isOn;
			SetState();
			if (OnToggle != null) OnToggle(this);
			DoSendMessage(SendMessageOnToggleMethodName, this);
		}
	}

	void SetState()
	{
		ChangeGameObjectActiveStateWithNullCheck(offStateGO, !isOn);
		ChangeGameObjectActiveStateWithNullCheck(onStateGO, isOn);
	}
}

public class tk2dUIToggleControl : tk2dUIToggleButton
{
}

public class tk2dUIToggleButtonGroup : MonoBehaviour
{
	[SerializeField] tk2dUIToggleButton[] toggleBtns = new tk2dUIToggleButton[0];
	[SerializeField] int selectedIndex = 0;
	public GameObject sendMessageTarget = null;
	public string SendMessageOnChangeMethodName = "";

	public event System.Action<tk2dUIToggleButtonGroup> OnChange;

	tk2dUIToggleButton selectedToggleButton;

	public tk2dUIToggleButton[] ToggleBtns { get { return toggleBtns; } }

	public int SelectedIndex
	{
		get { return selectedIndex; }
		set
		{
			if (selectedIndex != value)
			{
				selectedIndex = value;
				SetToggleButtonUsingSelectedIndex();
			}
		}
	}

	public tk2dUIToggleButton SelectedToggleButton
	{
		get { return selectedToggleButton; }
		set { ButtonToggle(value); }
	}

	protected virtual void Awake()
	{
		Setup();
	}

	void Setup()
	{
		if (toggleBtns == null)
			toggleBtns = new tk2dUIToggleButton[0];
		foreach (tk2dUIToggleButton btn in toggleBtns)
		{
			if (btn != null)
			{
				btn.IsInToggleGroup = true;
				btn.IsOn = false;
				btn.OnToggle += ButtonToggle;
			}
		}
		SetToggleButtonUsingSelectedIndex();
	}

	public void AddNewToggleButtons(tk2dUIToggleButton[] newToggleBtns)
	{
		ClearExistingToggleBtns();
		toggleBtns = newToggleBtns;
		Setup();
	}

	void ClearExistingToggleBtns()
	{
		if (toggleBtns == null)
			return;
		foreach (tk2dUIToggleButton btn in toggleBtns)
		{
			if (btn != null)
			{
				btn.IsInToggleGroup = false;
				btn.OnToggle -= ButtonToggle;
				btn.IsOn = false;
			}
		}
	}

	void SetToggleButtonUsingSelectedIndex()
	{
		if (selectedIndex >= 0 && selectedIndex < toggleBtns.Length && toggleBtns[selectedIndex] != null)
		{
			tk2dUIToggleButton btn = toggleBtns[selectedIndex];
			if (btn.IsOn)
				ButtonToggle(btn);
			else
				btn.IsOn = true; // raises OnToggle -> ButtonToggle
		}
		else
		{
			selectedIndex = -1;
			ButtonToggle(null);
		}
	}

	void ButtonToggle(tk2dUIToggleButton toggleButton)
	{
		if (toggleButton != null && !toggleButton.IsOn)
			return;

		foreach (tk2dUIToggleButton btn in toggleBtns)
		{
			if (btn != null && btn != toggleButton)
				btn.IsOn = false;
		}

		if (toggleButton != selectedToggleButton)
		{
			selectedToggleButton = toggleButton;
			selectedIndex = -1;
			for (int i = 0; i < toggleBtns.Length; ++i)
			{
				if (toggleBtns[i] == toggleButton)
				{
					selectedIndex = i;
					break;
				}
			}

			if (OnChange != null) OnChange(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnChangeMethodName))
				sendMessageTarget.SendMessage(SendMessageOnChangeMethodName, this, SendMessageOptions.RequireReceiver);
		}
	}
}

public class tk2dUIHoverItem : tk2dUIBaseItemControl
{
	public GameObject outStateGO;
	public GameObject overStateGO;
	public string SendMessageOnToggleHoverMethodName = "";

	public event System.Action<tk2dUIHoverItem> OnToggleHover;

	bool isOver;
	tk2dUIItem listenedItem;

	public bool IsOver
	{
		get { return isOver; }
		set
		{
			if (isOver != value)
			{
				isOver = value;
				SetState();
				if (OnToggleHover != null) OnToggleHover(this);
				DoSendMessage(SendMessageOnToggleHoverMethodName, this);
			}
		}
	}

	void OnEnable()
	{
		if (listenedItem != null || FindUIItem() == null)
			return;
		listenedItem = uiItem;
		listenedItem.OnHoverOver += HoverOver;
		listenedItem.OnHoverOut += HoverOut;
	}

	void Start()
	{
		OnEnable();
		SetState();
	}

	void OnDisable()
	{
		if (listenedItem != null)
		{
			listenedItem.OnHoverOver -= HoverOver;
			listenedItem.OnHoverOut -= HoverOut;
			listenedItem = null;
		}
	}

	void HoverOver() { IsOver = true; }
	void HoverOut() { IsOver = false; }

	void SetState()
	{
		ChangeGameObjectActiveStateWithNullCheck(overStateGO, isOver);
		ChangeGameObjectActiveStateWithNullCheck(outStateGO, !isOver);
	}
}

public class tk2dUITextInput : MonoBehaviour
{
	public tk2dUIItem selectionBtn;
	public tk2dTextMesh inputLabel;
	public int maxCharacterLength = 30;
	public string emptyDisplayText = "";
	public GameObject sendMessageTarget = null;
	public string SendMessageOnTextChangeMethodName = "";
	[SerializeField] string text = "";

	public event System.Action<tk2dUITextInput> OnTextChange;

	bool isSelected;
	tk2dUIItem listenedItem;

	public bool IsFocus { get { return isSelected; } }

	public string Text
	{
		get { return text; }
		set
		{
			value = value ?? "";
			if (value.Length > maxCharacterLength)
				value = value.Substring(0, maxCharacterLength);
			if (text != value)
			{
				text = value;
				ShowText();
			}
		}
	}

	void OnEnable()
	{
		if (listenedItem == null && selectionBtn != null)
		{
			listenedItem = selectionBtn;
			listenedItem.OnClick += SetFocus;
		}
		ShowText();
	}

	void OnDisable()
	{
		if (listenedItem != null)
		{
			listenedItem.OnClick -= SetFocus;
			listenedItem = null;
		}
		isSelected = false;
	}

	public void SetFocus()
	{
		SetFocus(true);
	}

	public void SetFocus(bool focus)
	{
		isSelected = focus && gameObject.activeInHierarchy;
	}

	// While focused, the keys typed this frame go into the text.
	void Update()
	{
		if (!isSelected)
			return;

		string typed = text;
		if (Input.GetKeyDown(KeyCode.Backspace) && typed.Length > 0)
			typed = typed.Substring(0, typed.Length - 1);
		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (typed.Length > 0) typed = typed.Substring(0, typed.Length - 1);
			}
			else if (c != '\n' && c != '\r' && typed.Length < maxCharacterLength)
				typed += c;
		}

		if (typed != text)
		{
			text = typed;
			ShowText();
			if (OnTextChange != null) OnTextChange(this);
			if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnTextChangeMethodName))
				sendMessageTarget.SendMessage(SendMessageOnTextChangeMethodName, this, SendMessageOptions.RequireReceiver);
		}
	}

	void ShowText()
	{
		if (inputLabel != null)
		{
			inputLabel.text = text.Length > 0 ? text : emptyDisplayText;
			inputLabel.Commit();
		}
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public GameObject sendMessageTarget = null;
	public string SendMessageOnScrollMethodName = "";
	[SerializeField] float percent = 0f;

	public event System.Action<tk2dUIScrollbar> OnScroll;

	public float Value
	{
		get { return percent; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (percent != v)
			{
				percent = v;
				if (OnScroll != null) OnScroll(this);
				if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
					sendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.RequireReceiver);
			}
		}
	}
}

public class tk2dUIProgressBar : MonoBehaviour
{
	public Transform scalableBar;
	public tk2dClippedSprite clippedSpriteBar;
	public tk2dSlicedSprite slicedSpriteBar;
	public GameObject sendMessageTarget = null;
	public string SendMessageOnProgressCompleteMethodName = "";
	[SerializeField] float percent = 0f;

	public event System.Action OnProgressComplete;

	bool isProgressComplete;
	bool hasFullSize;
	Vector2 fullSlicedDimensions;

	public float Value
	{
		get { return percent; }
		set
		{
			percent = Mathf.Clamp01(value);
			UpdateVisuals();
			if (percent == 1f && !isProgressComplete)
			{
				isProgressComplete = true;
				if (OnProgressComplete != null) OnProgressComplete();
				if (sendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnProgressCompleteMethodName))
					sendMessageTarget.SendMessage(SendMessageOnProgressCompleteMethodName, this, SendMessageOptions.RequireReceiver);
			}
			else if (percent != 1f)
				isProgressComplete = false;
		}
	}

	void Awake()
	{
		CaptureFullSize();
	}

	void CaptureFullSize()
	{
		if (hasFullSize || slicedSpriteBar == null)
			return;
		fullSlicedDimensions = slicedSpriteBar.dimensions;
		hasFullSize = true;
	}

	void UpdateVisuals()
	{
		if (scalableBar != null)
		{
			Vector3 s = scalableBar.localScale;
			scalableBar.localScale = new Vector3(percent, s.y, s.z);
		}
		if (clippedSpriteBar != null)
			clippedSpriteBar.clipTopRight = new Vector2(percent, 1f);
		if (slicedSpriteBar != null)
		{
			CaptureFullSize();
			slicedSpriteBar.dimensions = new Vector2(fullSlicedDimensions.x * percent, fullSlicedDimensions.y);
		}
	}
}

public class tk2dUISpriteAnimator : tk2dSpriteAnimator
{
	// UI animations run on real time, so they play while the game is paused.
	protected override float DeltaTime
	{
		get { return Time.unscaledDeltaTime; }
	}
}
