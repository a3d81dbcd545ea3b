/*
 * On a collision, moves the assigned object to the first contact point, optionally faces it along
 * the contact normal, then activates it.
 */
using UnityEngine;

public class ActivateOnCollision : MonoBehaviour 
{
    public GameObject objectToActivate;
    public bool orientToCollision = true;

    void OnCollisionEnter(Collision collision)
    {
        objectToActivate.transform.position = collision.contacts[0].point;

        if (orientToCollision)
        {
            Vector3 normal = collision.contacts[0].normal;
            objectToActivate.transform.LookAt(objectToActivate.transform.position + normal);
        }

        objectToActivate.SetActive(true);
    }
}
