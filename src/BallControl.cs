using UnityEngine;
using UnityEngine.Events;

public class BallControl : MonoBehaviour
{
    public UnityEvent BallBounced;

    public float ThrustScale = 5f;
    private Rigidbody rb;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("Start and setting constraints");
        // Fire dereferences rb, so Start must run before the hammer's board hit invokes it.
        rb = GetComponent<Rigidbody>();
    }

    // Release all constraints so the ball can fly
    public void Fire()
    {
        Debug.Log("Ball launched");
        // Clearing every constraint lets physics move the ball; until then it stays as the prefab
        // constrained it.
        rb.constraints = RigidbodyConstraints.None;
    }

    // Tell the game the ball has hit something
    private void OnCollisionEnter(Collision collision)
    {
        BallBounced.Invoke();
    }
}
