// Plain stand-in for NGUI, written from this project's calls.
// EventDelegate lists, buttons (UIButtonColor, UIButton), UIToggle and UIProgressBar/UISlider.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	readonly Callback callback;

	EventDelegate(Callback call)
	{
		callback = call;
	}

	public static EventDelegate Add(List<EventDelegate> list, Callback call)
	{
		foreach (EventDelegate d in list)
		{
			if (d.callback == call)
			{
				return d;
			}
		}
		EventDelegate added = new EventDelegate(call);
		list.Add(added);
		return added;
	}

	public static bool Remove(List<EventDelegate> list, Callback call)
	{
		return list.RemoveAll(d => d.callback == call) > 0;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate d in list.ToArray())
		{
			if (d.callback != null)
			{
				d.callback();
			}
		}
	}
}

public class UIButtonColor : MonoBehaviour
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public State state { get; private set; }

	public void SetState(State newState, bool instant)
	{
		// Only the state is recorded here. NGUI's SetState also tweens the button's colour to the
		// one set for that state, or applies it at once when instant is true.
		state = newState;
	}
}

public class UIButton : UIButtonColor
{
}

public class UIToggle : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	bool mValue;

	public bool value
	{
		get { return mValue; }
		set
		{
			if (mValue != value)
			{
				mValue = value;
				EventDelegate.Execute(onChange);
			}
		}
	}

	// NGUI's UI camera sends OnClick to the clicked toggle, which flips it.
	void OnClick()
	{
		value = !value;
	}
}

public class UIProgressBar : MonoBehaviour
{
	public List<EventDelegate> onChange = new List<EventDelegate>();
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue != v)
			{
				mValue = v;
				EventDelegate.Execute(onChange);
			}
		}
	}
}

public class UISlider : UIProgressBar
{
}
