/*
 * Sets shouldSlide on any MoveController found on a collider's object or its children while that
 * collider is inside this trigger. The flag is set on enter and on every stay frame, and cleared
 * on exit.
 */
using UnityEngine;

public class SlideInsideTile : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        MoveController mc = other.GetComponentInChildren<MoveController>();

        if (mc != null)
        {
            mc.shouldSlide = true;
        }
    }

    void OnTriggerStay(Collider other)
    {
        MoveController mc = other.GetComponentInChildren<MoveController>();

        if (mc != null)
        {
            mc.shouldSlide = true;
        }
    }

    void OnTriggerExit(Collider other)
    {
        MoveController mc = other.GetComponentInChildren<MoveController>();

        if (mc != null)
        {
            mc.shouldSlide = false;
        }
    }
}
