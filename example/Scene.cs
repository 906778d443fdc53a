// Plays the Unity editor's and engine's part: the scene with its inspector values and event wiring,
// the engine's steps, and the contacts that physics would report.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Scene
{
    public Player player;
    public HammerControl hammer;
    public GameController gameController;
    public bool quit;                                       // Application.quitting ends the player

    private readonly HashSet<GameObject> started = new HashSet<GameObject>();

    public Scene(string testPowerString)
    {
        GameObject.liveObjects.Clear();
        Time.time = 0f;
        Input.keysHeld.Clear();
        Input.keysHeldBefore.Clear();
        Application.platform = RuntimePlatform.LinuxPlayer;
        Screen.sleepTimeout = 0;
        Application.quitting += () => quit = true;

        player = new GameObject("Player").AddComponent<Player>();
        player.testPowerString = testPowerString;

        GameObject hammerObject = new GameObject("Hammer");
        hammerObject.AddComponent<MeshRenderer>();
        hammerObject.AddComponent<HingeJoint>();
        hammer = hammerObject.AddComponent<HammerControl>();

        new GameObject("PivotBoard").AddComponent<Collider>();

        GameObject target = new GameObject("Target");
        target.AddComponent<Collider>();
        AudioSource audioSource = target.AddComponent<AudioSource>();
        target.AddComponent<Target>().audioSource = audioSource;

        GameObject ball = new GameObject("Ball");               // the prefab; only its copies run
        ball.AddComponent<Collider>();
        ball.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        ball.AddComponent<BallControl>();
        GameObject.liveObjects.Remove(ball);

        gameController = new GameObject("GameController").AddComponent<GameController>();
        gameController.Hammer = hammerObject;
        gameController.newThrowable = ball;
        gameController.PwrThreshold = 0.5f;                 // Player caps power at 1.0

        player.OnEmgPowerReceived.AddListener(gameController.EmgPowerReceived);
        gameController.StateEvent.AddListener(hammer.OnStateChange);
        gameController.AccumulatingEvent.AddListener(hammer.OnAccumulating);
        gameController.AccumulatedEvent.AddListener(hammer.OnAccumulated);
        gameController.StateEvent.AddListener(state => Debug.Log("State " + state));
    }

    // One step of Time.fixedDeltaTime with these keys held
    public void Step(params KeyCode[] keys)
    {
        if (quit)
            return;
        Input.keysHeldBefore = Input.keysHeld;
        Input.keysHeld = new HashSet<KeyCode>(keys);
        // Counting up catches the objects that a Start makes, so they start in this step too
        for (int i = 0; i < GameObject.liveObjects.Count; i++)
            if (started.Add(GameObject.liveObjects[i]))
                GameObject.liveObjects[i].SendMessage("Start");
        foreach (GameObject o in GameObject.liveObjects.ToArray())
            o.SendMessage("FixedUpdate");
        foreach (GameObject o in GameObject.liveObjects.ToArray())
            o.SendMessage("Update");
        Time.time += Time.fixedDeltaTime;
    }

    public void Run(float seconds, params KeyCode[] keys)
    {
        for (int i = (int)Math.Round(seconds / Time.fixedDeltaTime); i > 0; i--)
            Step(keys);
    }

    // Physics reports a contact: each object hears of the other's collider, the one hit first
    public void Hit(string first, string second, float speed)
    {
        GameObject a = GameObject.Find(first), b = GameObject.Find(second);
        Vector3 velocity = new Vector3(speed, 0f, 0f);
        b.SendMessage("OnCollisionEnter", new Collision { collider = a.GetComponent<Collider>(), relativeVelocity = velocity });
        a.SendMessage("OnCollisionEnter", new Collision { collider = b.GetComponent<Collider>(), relativeVelocity = velocity });
    }
}
