using UnityEngine;
using UnityEngine.Events;

public class HammerControl : MonoBehaviour
{
    public UnityEvent OnBoardHit;

    private HingeJoint hj;
    /// <summary>
    /// JointSpring is a struct; hs is a copy and takes effect only when assigned back to hj.spring.
    /// </summary>
    private JointSpring hs;
    private GameController.GameState gameState;

    // When the game state changes, we're going to change our attributes a little bit.
    // This just makes the hammer motion depend on the game state, and does not alter the game state.

    public void OnStateChange(GameController.GameState newState)
    {
        gameState = newState;
        // Only the first renderer found in the children is recolored.
        Renderer my_renderer = GetComponentInChildren<Renderer>();        // assumes one child of interest
        MeshRenderer my_meshrenderer = GetComponentInChildren<MeshRenderer>();        // assumes one child of interest

        switch (newState)
        {
            case GameController.GameState.WAITING:
                // WAITING pulls the hammer back to the start of its swing; BOUNCED changes nothing
                // here.
                hs.targetPosition = 5;              // limit to start of swing
                hj.spring = hs;
                my_renderer.material.EnableKeyword("_EMISSION");
                my_renderer.material.SetColor("_EmissionColor", Color.green * 0.25f);
                break;
            case GameController.GameState.ACCUMULATING:
                my_renderer.material.DisableKeyword("_EMISSION");
                break;
            case GameController.GameState.FIRED:
                my_renderer.material.SetColor("_EmissionColor", Color.red * 0.25f);
                my_renderer.material.EnableKeyword("_EMISSION");

                break;
        }
    }

    // adjust the swing parameters based on the accumulated energy = power 
    public void OnAccumulating(float accumulator)
    {
        hs.spring = 1000f;
        // Target angle rises with thrust: 0.5 gives 20 + 30 = 50, and 2 s at full power gives 140.
        hs.targetPosition = 20f + 60f * accumulator;
        hj.spring = hs;
    }

    // Actually slam the hammer.
    public void OnAccumulated(float accumulator)
    {
        Debug.Log("Accumualated: " + accumulator);
        hs.spring = 1000f;
        // A negative target drives the hammer forward through the board it is meant to strike.
        hs.targetPosition = -10f;
        hj.spring = hs;
    }

    // Awake is called when the script instance is being loaded
    void Awake()
    {
        Debug.Log("Hammer awake");
        hj = GetComponent<HingeJoint>();
        // Copying the existing spring keeps its editor-set damper when only strength and target
        // change.
        hs = hj.spring;
        hj.useSpring = true;
        hj.useMotor = false;

    }

    // Collision detection for the hammer - emit a hit if we see the hammer hit the PivotBoard in Unity.
    // Note the hammer can also hit the bat, but in that case there is no point in emitting the hit event.
    private void OnCollisionEnter(Collision collision)
    {
        // The match is on the exact object name, so renaming the board in the scene stops
        // launches.
        if (gameState == GameController.GameState.FIRED && collision.collider.name == "PivotBoard")
        {
            OnBoardHit.Invoke();
        }
    }
}
