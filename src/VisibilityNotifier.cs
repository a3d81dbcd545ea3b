/*
 * Tells listeners when its object starts or stops being rendered. OnWillRenderObject flags a
 * render, and OnRenderObject compares that flag with the previous state, notifies on a change and
 * clears the flag.
 */
using UnityEngine;

public class VisibilityNotifier : MonoBehaviour
{
    public delegate void OnObjectVisible(UnityEngine.GameObject objectVisible, bool becomesVisible);

    public OnObjectVisible listeners;

    protected bool wasVisibleLastFrame = false;
    protected bool renderedThisFrame = false;

	private void OnWillRenderObject()
    {
        renderedThisFrame = true;
    }

    private void OnRenderObject()
    {
        //No change in state?
        if (renderedThisFrame == wasVisibleLastFrame)
        {
            renderedThisFrame = false;
            return;
        }

        //Else notify anyone interested in the change of state
        if (listeners != null)
        {
            listeners(gameObject, renderedThisFrame);
        }

        // The stored state is updated only after listeners have seen the change.
        wasVisibleLastFrame = renderedThisFrame;
        renderedThisFrame = false;
    }
}
