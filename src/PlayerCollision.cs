/*
 * When hitting an object named "wall", reflects the forward direction about the first contact's
 * normal and turns to face the reflected direction.
 */
using UnityEngine;

public class PlayerCollision : MonoBehaviour
{
    Vector3 m_preVelocity = Vector3.zero;

    public void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.name == "wall")
        {
            ContactPoint contact = collision.contacts[0];
            Vector3 reflect = Vector3.Reflect(transform.TransformDirection(Vector3.forward), contact.normal);
            Quaternion qua = Quaternion.FromToRotation(Vector3.forward, reflect);
            transform.rotation = qua;
            // The velocity is set to the unit reflected direction, so speed is 1 after every wall
            // bounce whatever it was before.
            GetComponent<Rigidbody>().velocity = reflect.normalized;
        }
    }

}
