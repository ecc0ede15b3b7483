// Stand-in for NGUI (controls): buttons, event trigger, toggle, input, progress bar, play-sound and text list; they keep their values and fire their EventDelegate lists.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Imitates NGUI's controls without drawing, keyboard input, sound or tweening. State changes land
/// on widgets at once, and the scale and sound components only hold settings.
/// </summary>
public class UIWidgetContainer : MonoBehaviour { }

public class UIButtonColor : UIWidgetContainer
{
	public enum State { Normal, Hover, Pressed, Disabled }

	protected State mState = State.Normal;
	protected bool mInitDone = false;
	protected Color mDefaultColor = Color.white;

	public GameObject tweenTarget;
	public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
	public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	public State state
	{
		get { return mState; }
		set { SetState(value, false); }
	}

	public virtual bool isEnabled
	{
		get { return enabled; }
		set { enabled = value; }
	}

	protected UIWidget targetWidget
	{
		get
		{
			GameObject go = null != tweenTarget ? tweenTarget : gameObject;
			return go.GetComponent<UIWidget>();
		}
	}

	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set { Init(); mDefaultColor = value; }
	}

	protected void Init()
	{
		if (mInitDone) return;
		mInitDone = true;
		UIWidget w = targetWidget;
		if (null != w) mDefaultColor = w.color;
	}

	// Colours the target widget for the state (instantly: the stand-in draws nothing in between).
	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
		UIWidget w = targetWidget;
		if (null == w) return;
		switch (state)
		{
			case State.Hover: w.color = hover; break;
			case State.Pressed: w.color = pressed; break;
			case State.Disabled: w.color = disabledColor; break;
			default: w.color = mDefaultColor; break;
		}
	}
}

public class UIButton : UIButtonColor
{
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	public override bool isEnabled
	{
		get { return enabled; }
		set
		{
			if (enabled == value) return;
			enabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public override void SetState(State state, bool instant)
	{
		base.SetState(state, instant);
		UISprite sp = targetWidget as UISprite;
		if (null == sp) return;
		if (null == normalSprite) normalSprite = sp.spriteName;
		string name = State.Hover == state ? hoverSprite : State.Pressed == state ? pressedSprite : State.Disabled == state ? disabledSprite : normalSprite;
		if (!string.IsNullOrEmpty(name)) sp.spriteName = name;
	}

	// Called by the touch stand-in: runs the onClick list.
	public virtual void OnClick()
	{
		if (null != current || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

// Runs its lists on the touch's messages to its object: press, release and click.
public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	/// <summary>
	/// Only press, release and click lists exist here, whereas NGUI's trigger also has hover,
	/// select, drag and double-click lists.
	/// </summary>
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		if (null != current) return;
		current = this;
		try { EventDelegate.Execute(pressed ? onPress : onRelease); }
		finally { current = null; }
	}

	void OnClick()
	{
		if (null != current) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}
}

/// <summary>
/// Scales nothing in this stub, unlike NGUI, which tweens tweenTarget's scale towards hover or
/// pressed on those events.
/// </summary>
public class UIButtonScale : MonoBehaviour
{
	public Transform tweenTarget;
	public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
	public Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
	public float duration = 0.2f;
}

/// <summary>
/// Plays nothing in this stub, unlike NGUI, which plays audioClip at this volume and pitch when its
/// trigger fires.
/// </summary>
public class UIPlaySound : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, Custom, OnEnable, OnDisable }

	public AudioClip audioClip;
	public Trigger trigger = Trigger.OnClick;
	public float volume = 1f;
	public float pitch = 1f;
}

public class UIToggle : UIWidgetContainer
{
	public static BetterList<UIToggle> list = new BetterList<UIToggle>();
	public static UIToggle current;

	public int group = 0;
	public UIWidget activeSprite;
	public bool startsActive = false;
	public bool optionCanBeNone = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected bool mIsActive = false;
	protected bool mStarted = false;

	public bool value
	{
		get { return mStarted ? mIsActive : startsActive; }
		set { if (!mStarted) startsActive = value; else if (0 == group || value || optionCanBeNone || !mStarted) Set(value); }
	}

	public bool isChecked
	{
		get { return value; }
		set { this.value = value; }
	}

	protected virtual void OnEnable() { if (!list.Contains(this)) list.Add(this); }
	protected virtual void OnDisable() { list.Remove(this); }

	protected virtual void Start()
	{
		if (mStarted) return;
		mStarted = true;
		mIsActive = !startsActive;
		Set(startsActive);
	}

	// Sets the state; with notify the onChange list runs when it changed. In a group, the others turn off.
	public void Set(bool state, bool notify = true)
	{
		if (!mStarted)
		{
			mIsActive = state;
			startsActive = state;
			if (null != activeSprite) activeSprite.alpha = state ? 1f : 0f;
			return;
		}
		if (mIsActive == state) return;

		if (0 != group && state)
		{
			for (int i = 0; i < list.size; )
			{
				UIToggle cb = list[i];
				if (cb != this && cb.group == group) cb.Set(false, notify);
				if (list.size > i && list[i] != cb) continue;
				++i;
			}
		}

		mIsActive = state;
		// The sprite's alpha jumps here, where NGUI fades an active toggle's sprite with
		// TweenAlpha.
		if (null != activeSprite) activeSprite.alpha = state ? 1f : 0f;

		if (notify && null == current)
		{
			UIToggle tog = current;
			current = this;
			try { EventDelegate.Execute(onChange); }
			finally { current = tog; }
		}
	}

	public static UIToggle GetActiveToggle(int group)
	{
		for (int i = 0; i < list.size; ++i)
		{
			UIToggle t = list[i];
			if (null != t && t.group == group && t.mIsActive) return t;
		}
		return null;
	}

	// Called by the touch stand-in.
	public virtual void OnClick()
	{
		if (enabled) value = !value;
	}
}

public class UIInput : MonoBehaviour
{
	public enum InputType { Standard, AutoCorrect, Password }
	public enum KeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }
	public enum OnReturnKey { Default, Submit, NewLine }

	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public InputType inputType = InputType.Standard;
	public KeyboardType keyboardType = KeyboardType.Default;
	public OnReturnKey onReturnKey = OnReturnKey.Default;
	public int characterLimit = 0;
	/// <summary>
	/// Ignored in this stub, unlike NGUI, which saves the value to PlayerPrefs under this key and
	/// loads it back.
	/// </summary>
	public string savedAs;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected string mValue = "";
	protected string mDefaultText = "";

	public string defaultText
	{
		get { return mDefaultText; }
		set { mDefaultText = value ?? ""; UpdateLabel(); }
	}

	// Set cuts to characterLimit, shows it on the label and runs onChange when it changed.
	public string value
	{
		get { return mValue; }
		set { Set(value, true); }
	}

	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	/// <summary>
	/// Selecting only sets the static selection here: no typed keys reach the value, unlike NGUI's
	/// UIInput.
	/// </summary>
	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (value) selection = this;
			else if (selection == this) selection = null;
		}
	}

	public void Set(string text, bool notify = true)
	{
		text = text ?? "";
		if (0 < characterLimit && text.Length > characterLimit) text = text.Substring(0, characterLimit);
		if (mValue == text) { UpdateLabel(); return; }
		mValue = text;
		UpdateLabel();
		if (notify) ExecuteOnChange();
	}

	protected void ExecuteOnChange()
	{
		if (null != current) return;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = null; }
	}

	// Runs the onSubmit list (what the Return key does).
	public void Submit()
	{
		if (null != current) return;
		current = this;
		try { EventDelegate.Execute(onSubmit); }
		finally { current = null; }
	}

	public void RemoveFocus() { isSelected = false; }

	public void UpdateLabel()
	{
		if (null == label) return;
		if (string.IsNullOrEmpty(mValue) && !isSelected) label.text = mDefaultText;
		else label.text = InputType.Password == inputType ? new string('*', mValue.Length) : mValue;
	}

	protected virtual void Awake()
	{
		if (null == label) label = GetComponentInChildren<UILabel>();
		if (null != label && string.IsNullOrEmpty(mDefaultText)) mDefaultText = label.text;
	}
}

public class UIProgressBar : UIWidgetContainer
{
	public enum FillDirection { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

	public static UIProgressBar current;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public Transform thumb;
	public FillDirection fillDirection = FillDirection.LeftToRight;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	protected float mValue = 1f;

	// 0..1 (snapped to steps when numberOfSteps > 1); a change updates the foreground and runs onChange.
	public float value
	{
		get
		{
			if (1 < numberOfSteps) return Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			float before = this.value;
			mValue = v;
			if (before == this.value) return;
			ForceUpdate();
			if (null == current && enabled)
			{
				current = this;
				try { EventDelegate.Execute(onChange); }
				finally { current = null; }
			}
		}
	}

	public float alpha
	{
		get
		{
			if (null != foregroundWidget) return foregroundWidget.alpha;
			if (null != backgroundWidget) return backgroundWidget.alpha;
			return 1f;
		}
		set
		{
			if (null != foregroundWidget) foregroundWidget.alpha = value;
			if (null != backgroundWidget) backgroundWidget.alpha = value;
		}
	}

	// The foreground shows the value as its fill amount (a filled sprite) .
	public virtual void ForceUpdate()
	{
		// fillDirection and thumb are ignored here, and only fillAmount is set; NGUI also places
		// the thumb and, for sprites that are not of filled type, changes the draw region.
		UIBasicSprite sp = foregroundWidget as UIBasicSprite;
		if (null != sp) sp.fillAmount = value;
	}
}

public class UISlider : UIProgressBar
{
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}

// The game's chat list takes its scroll area's BoxCollider from the list's own object (SAUILobbyChat.extend).
[RequireComponent(typeof(BoxCollider))]
public class UITextList : MonoBehaviour
{
	public enum Style { Text, Chat }

	public UILabel textLabel;
	public Style style = Style.Text;
	public int paragraphHistory = 100;

	protected List<string> mParagraphs = new List<string>();

	public int paragraphCount { get { return mParagraphs.Count; } }
	public IList<string> paragraphs { get { return mParagraphs; } }

	public void Clear()
	{
		mParagraphs.Clear();
		UpdateLabel();
	}

	public void Add(string text)
	{
		mParagraphs.Add(text ?? "");
		while (paragraphHistory > 0 && mParagraphs.Count > paragraphHistory) mParagraphs.RemoveAt(0);
		UpdateLabel();
	}

	protected void UpdateLabel()
	{
		if (null == textLabel) textLabel = GetComponentInChildren<UILabel>();
		// Every kept paragraph is joined into the label, and style is ignored here; NGUI wraps
		// paragraphs to the label and shows only the lines that fit at its scroll position.
		if (null != textLabel) textLabel.text = string.Join("\n", mParagraphs);
	}
}
