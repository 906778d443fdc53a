/*
 * Logs every collision's impact speed and vibrates the device, but plays the sound only above
 * speed 2.
 */
using UnityEngine;

public class Target : MonoBehaviour
{
    public AudioSource audioSource;

    private void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Hit target: " + collision.relativeVelocity.magnitude);
        Handheld.Vibrate();

        // A hit at 1.5 still vibrates but stays silent.
        if (collision.relativeVelocity.magnitude > 2.0)
        {
            audioSource.Play();
        }
    }
}
