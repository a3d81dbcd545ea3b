/*
 * Turns the hammer power-up into a drill that arms itself on Start. Use marks it in use, zeroes
 * disappearSeconds and hooks OnColliderDetected to a child AreaRangeDetector if there is one, and
 * copying returns this same instance.
 */
using UnityEngine;

public class MolemanDrill : PowerUp_Hammer
{
    // ---------------
    // Mono behaviour
    // ---------------
    void Start()
    {
        Use();
    }

    // ---------------
    // Public methods
    // ---------------
    public override void Use()
    {
        inUse = true;
        disappearSeconds = 0f;
        rangeDetector = GetComponentInChildren<AreaRangeDetector>();
        if (rangeDetector != null)
        {
            rangeDetector.listeners += OnColliderDetected;
        }
    }

    protected override PowerUp AssignCopyToObject(GameObject parentObject, PlayerActionManager player_)
    {
        return this;
    }
}
