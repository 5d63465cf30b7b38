/*
 * Turns this object's trigger overlaps into changes to the tree's lives. Names containing
 * Badobject cost a life, and Goodobject pickups heal and are then destroyed.
 */
using UnityEngine;

public class ColliderScripts : MonoBehaviour
{
    private void OnCollisionEnter(Collision collision)
    {
        // This is an exact name match, unlike the Contains checks in the trigger handler.
        if(collision.gameObject.name == "Badobject")
        {
            print("ded");
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name.Contains("Badobject"))
        {
            TreeCreator.instance.getHit();
        }
        else if (other.gameObject.name.Contains("Goodobject"))
        {
            TreeCreator.instance.getHeal();
            Destroy(other.gameObject);
        }
        else
        {
            print(other.gameObject.name);
        }
    }
}
