/*
 * Awake looks for a PlayerActionManager among the parents and falls back to a Piece only when
 * there is none. Each non-null dropped transform gets the base handling and then fires
 * hitEventListeners.
 */
using UnityEngine;
using UnityEngine.Events;

public class NotifyOnObjectFalling : ReactToObjectFalling
{
    public UnityEvent hitEventListeners;

    protected override void Awake()
    {
        player = GetComponentInParent<PlayerActionManager>();
        if (player == null)
        {
            piece = GetComponentInParent<Piece>();
        }
    }

    public override void TransformDropped(Transform objectFalling)
    {
        if (objectFalling == null)
        {
            return;
        }

        base.TransformDropped(objectFalling);

        hitEventListeners.Invoke();
    }
}
