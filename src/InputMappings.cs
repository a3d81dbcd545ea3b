/// <summary>
/// Integer ids for input categories and axes; the axis ids equal the matching ActionKeys values 0,
/// 1, 8 and 9.
/// </summary>
public static class InputMappings
{
	// Categories
	public const int CategoryInGame = 0;
	public const int CategoryUI = 1;
	
	// Actions
	public const int Horizontal = 0;
	public const int Vertical = 1;
	
	// UnityUi
	public const int Horizontal_UI = 8;
	public const int Vertical_UI = 9;
}
