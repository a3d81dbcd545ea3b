/*
 * Sets the global time scale from the attached slider on every change by lerping between min and
 * max; with the defaults a value of 0.25 gives 2.5.
 */
using UnityEngine;

[RequireComponent(typeof(UISlider))]
public class ChangeTimeScaleOnSlide : MonoBehaviour {

	public float min;
	public float max = 10;
	
	private UISlider slider;
	
	// Use this for initialization
	void Start () {
		slider = GetComponent<UISlider>();
	
		EventDelegate.Add(slider.onChange, SliderChanged);
	}
	
	protected void SliderChanged()
	{
		ChangeTimeScale(slider.value);
	}
	
	public void ChangeTimeScale(float percentage)
	{
		Time.timeScale = Mathf.Lerp(min, max, percentage);
	}
}
