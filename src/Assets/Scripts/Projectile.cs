/*
 * Moves a projectile in a straight line at constant speed on the plane y = 1.5, from a source
 * toward a target, and destroys it once it passes the target. InitMotion must be called before it
 * moves.
 */
using UnityEngine;

public class Projectile : MonoBehaviour // Generic projectile
{
    [SerializeField]
    private Rigidbody rb;
    private Vector3 direction;
    private Vector3 destination;

    private Quaternion baseRotation = Quaternion.Euler(-90f, 0f, 0f);
    [SerializeField]
    private float speed;

    private bool moving = false;

    private void FixedUpdate()
    {
        if (moving)
        {
            rb.velocity = direction.normalized * speed;
            // The dot product turns negative once the projectile is beyond the destination along
            // its travel direction.
            if (Vector3.Dot(direction, destination - transform.position) < 0)
            {
                Destroy(gameObject);
            }
        }
    }
    public void InitMotion(Vector3 source, Vector3 target)
    {
        source = new Vector3(source.x, 1.5f, source.z);
        target = new Vector3(target.x, 1.5f, target.z);
        transform.position = source;
        direction = target - source;
        destination = target;
        // Faces the travel direction, then applies the -90 degree X tilt held in baseRotation.
        transform.rotation = Quaternion.LookRotation(direction, Vector3.up) * baseRotation;
        moving = true;
    }
}
