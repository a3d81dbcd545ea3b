/// <summary>
/// Contract notified with the dropper when an object has been dropped.
/// </summary>
public interface ObjectDropperInterface
{
	void OnObjectDropped(ObjectDropper dropper);
}
