/*
 * Declares a component whose Start and Update do nothing.
 */
using UnityEngine;

public class TwinShield : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
