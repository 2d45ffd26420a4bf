/*
 * Swings the object back and forth around its starting z angle by up to rotationOffset degrees. It
 * is driven by unscaled time, so it keeps moving while Time.timeScale is zero.
 */
using UnityEngine;

public class LoadingIconAnimation : MonoBehaviour
{
    [SerializeField] private float rotationOffset = 30.0f;
    [SerializeField] private float speed = 1f;

    private float startRotZ;

    private void Start()
    {
        startRotZ = transform.rotation.eulerAngles.z;
    }

    void Update()
    {
        var rotationZ = Mathf.Sin(Time.unscaledTime * speed) * rotationOffset;
        transform.rotation = Quaternion.Euler(transform.rotation.x, transform.rotation.y, startRotZ + rotationZ);
    }
}
