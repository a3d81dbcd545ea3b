/// <summary>
/// Input action ids with explicit, non-sequential values; the UI axes take 8 and 9.
/// </summary>
public enum ActionKeys
{
	PlayerHorizontal = 0, PlayerVertical = 1, UIHorizontal = 8, UIVertical = 9,
	Jump = 2, Drag = 3, Use = 4, Pause = 5,
	MenuSubmit = 10, MenuBack = 11, MenuMenu = 12,
	None = 13
}
