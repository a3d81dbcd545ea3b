namespace AnimationOrTween
{
	public enum Direction
	{
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	// Specifies what should happen when the tween animation is disabled
	public enum DisableCondition
	{
		// Disable when going in a reverse direction -- use this one if you want to play
		// an animation in reverse, then re-enable it by playing it forward. Useful for things like menus.
		DisableAfterReverse = -1,

		// The object will not be disabled after it finishes the animation
		DoNotDisable = 0,

		// Disable when going in a forward direction -- use this one if you want to play
		// an animation forward, then re-enable it by playing it in reverse
		DisableAfterForward = 1,
	}

	// What should happen when the tween animation gets enabled
	public enum EnableCondition
	{
		// Critically important: the value should match the Direction! This is done so that
		// the 'byte' casting would work, converting Direction into EnableCondition as necessary.

		// Don't do anything
		DoNothing = 0,

		// Enable the object and play the animation starting from the last forward position
		EnableThenPlay = 1,

		// Ignore the disabled state and just play the animation given the specified direction
		IgnoreDisabledState = 2,
	}
}
