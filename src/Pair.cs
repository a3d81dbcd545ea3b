/*
 * Two values kept together. A class, so an entry taken from a list can be changed in place
 * (ConditionControllerMoved counts moves with list[i].Second++).
 */
public class Pair<T, U>
{
	public T First;
	public U Second;

	public Pair(T first, U second)
	{
		First = first;
		Second = second;
	}
}
