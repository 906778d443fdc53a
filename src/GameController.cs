using UnityEngine;
using UnityEngine.Events;

public class GameController : MonoBehaviour
{
    [System.Serializable]
    public enum GameState { WAITING, ACCUMULATING, FIRED, BOUNCED };

    [System.Serializable]
    public class FloatEvent : UnityEvent<float> { }

    [System.Serializable]
    public class GameStateEvent : UnityEvent<GameState> { }

    private GameState state;                                // what is the game doing?
    public GameObject Hammer;                               // grab the hammer (power) direct from the UX events
    public FloatEvent AccumulatedEvent;                     // tell someone the hammer slam has accumulated to N
    public FloatEvent AccumulatingEvent;                    // tell someone we're still hammering (maybe intermediate animation)
    public GameStateEvent StateEvent;                       // tell the world we're changing states

    public float PwrThreshold = 200f;                       // EMG power threshold
    public float AccumulateTime = 2f;                       // time to collect hammer power
    public float PostBounceTime = 2f;                       // time to let animations play out

    public GameObject newThrowable;                          // thing to create
    private float last_pwr;                                 // last read power
    private float total_thrust = 0f;                        // accumulated hammer power

    private float state_enter_time = 0f;                    // limit time for state
    public float FallTime = 6f;                             // limit large delay for miss 

    // Switch to a new state and announce it
    private void ChangeState(GameState newState)
    {
        state = newState;
        state_enter_time = Time.time;
        StateEvent.Invoke(state);                           // tell the world that we have changed state
    }

    // Create a new target to hit
    private void Reset()
    {
        Debug.Log("Creating new target");

        // Each round spawns a ball at (0, 1, 0) and leaves earlier ones in the scene.
        GameObject newT = Instantiate(newThrowable, new Vector3(0, 1, 0), Quaternion.identity);
        BallControl bc = newT.GetComponent<BallControl>();

        if (bc != null)
        {
            // Only the newest ball listens, so a board hit fires it alone.
            Hammer.GetComponent<HammerControl>().OnBoardHit.RemoveAllListeners();
            Hammer.GetComponent<HammerControl>().OnBoardHit.AddListener(bc.Fire);               // fire when the hammer hits the board
            bc.BallBounced.AddListener(DoBounce);                                               // bounce when the ball hits something
        } else
        {
            Debug.LogError("Throwable does not have a ball controller");
        }
        

        // WAITING is announced before the counters clear; listeners see the new state with the old
        // thrust still set.
        ChangeState(GameState.WAITING);
        total_thrust = 0;
        last_pwr = 0;

    }

    // Start is called before the first frame update
    void Start()
    {
        Reset();
    }

    // Update is called once per physics frame - note
    void FixedUpdate()
    {
        // if waiting and the power is up, start accumulating. Wait until the time has expired or the power is low down
        // and we're a bit into the accumulation phase

        switch (state)
        {
            case GameState.WAITING:
                if (last_pwr > PwrThreshold)
                {
                    ChangeState(GameState.ACCUMULATING);
                }
                break;
            case GameState.ACCUMULATING:
                // Power is integrated over physics steps, so thrust scales with seconds held:
                // power 1.0 held 1 s at any step rate gives 1.0.
                total_thrust += last_pwr * Time.fixedDeltaTime;

                // hmm, the input only generates clicks on rise and fall edges, so the length of the click will
                // be longer by the human T_rc if you're working with touchscreens. Call it good.

                if ((Time.time - state_enter_time) > AccumulateTime || ((Time.time - state_enter_time) > 0.5 && last_pwr < PwrThreshold))
                {
                    Debug.Log("Accumulated enough. Firing with: " + total_thrust + " " + last_pwr);
                    ChangeState(GameState.FIRED);
                    // The state changes to FIRED before the slam event, so the hammer has FIRED
                    // set when it reaches the board.
                    AccumulatedEvent.Invoke(total_thrust);
                    // Thrust is cleared after being sent, so the next round starts from zero.
                    total_thrust = 0;
                }
                else
                {
                    AccumulatingEvent.Invoke(total_thrust);
                }
                break;
            case GameState.FIRED:
                // A miss resets only once power falls below threshold, so a held signal cannot
                // start the next round at once.
                if ((Time.time - state_enter_time) > FallTime && last_pwr < PwrThreshold)
                    Reset();
                break;
            case GameState.BOUNCED:
                if ((Time.time - state_enter_time) > PostBounceTime && last_pwr < PwrThreshold)
                    Reset();
                break;
        }
    }

    // This is what we tell the world when we bounce the ball
    public void DoBounce()
    {
        // Bounces outside FIRED are ignored, so repeated contacts cannot restart the post-bounce
        // timer.
        if (state == GameState.FIRED)
            ChangeState(GameState.BOUNCED);
    }

    // this is sent by the android back end, or the keyboard
    public void EmgPowerReceived(float pwr)
    {
        last_pwr = pwr;
    }

}
