/// <summary>
/// Four character types, valued 0 to 3 in declaration order.
/// </summary>
public enum CharacterType
{
	Type1, Type2, Type3, Type4
}
