/*
 * Moves this object sideways by a fixed fraction of the reference transform's x movement since the
 * previous frame.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
    public Transform reference;
    public float distanceX = 0;
    
    [HideInInspector]
    private Vector3 previousCamPos;

    void Start()
    {
        previousCamPos = reference.position;
    }

    void Update()
    {
        if (distanceX != 0)
        {
            // With distanceX 0.5, a reference step of 2 units to the right moves this object 1
            // unit right; a negative factor moves it the opposite way.
            var moveX = (reference.position.x - previousCamPos.x) * distanceX;

            var newPosition = new Vector3(transform.position.x + moveX,
                transform.position.y,
                transform.position.z);

            transform.position = newPosition;
        }
        
        // Updated even while distanceX is 0, so a factor set later does not apply the reference's
        // accumulated movement in one jump.
        previousCamPos = reference.position;
    }
}
