// One test a job, through the scene as the example program joins it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;
using GameState = GameController.GameState;

// The stand-in keeps Unity's static state, so the tests run one at a time
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// xUnit makes a new JobTests for each test, so each test gets a fresh Scene, whose constructor
    /// clears the static objects, keys and time that the test before left behind.
    /// </summary>
    private readonly Scene scene = new Scene("0.8");
    private readonly List<GameState> states = new List<GameState>();
    private readonly List<float> stateTimes = new List<float>();

    public JobTests()
    {
        // Each announced state is recorded with the time it came at, so stateTimes[i] belongs to
        // states[i].
        scene.gameController.StateEvent.AddListener(state => { states.Add(state); stateTimes.Add(Time.time); });
    }

    private GameState State => states[^1];
    private float SpringTarget => scene.hammer.GetComponent<HingeJoint>().spring.targetPosition;
    private Material HammerMaterial => scene.hammer.GetComponent<Renderer>().material;
    /// <summary>
    /// Find gives the clone made last, so after a new round this is the newest ball.
    /// </summary>
    private Rigidbody Ball => GameObject.Find("Ball(Clone)").GetComponent<Rigidbody>();

    // 0.6 s of E, then its release: FIRED
    private void Fire()
    {
        scene.Run(0.1f);
        scene.Run(0.6f, KeyCode.E);
        // At 0.02 s a step, 0.1 s runs 5 steps and 0.6 s runs 30, so E is down from step 6 to 35
        // and GetKeyUp sees its release on step 36.
        scene.Run(0.1f);
    }

    [Fact]
    public void PowerHeldPastHalfASecondAccumulatesAndFiresOnRelease()
    {
        float thrust = 0f, fired = 0f;
        scene.gameController.AccumulatingEvent.AddListener(t => thrust = t);
        scene.gameController.AccumulatedEvent.AddListener(t => fired = t);
        scene.player.testPowerString = "strong";
        scene.Run(0.6f, KeyCode.E);
        Assert.Equal(new[] { GameState.WAITING }, states);

        scene.player.testPowerString = "0.8";
        scene.Run(0.1f);
        scene.Run(0.6f, KeyCode.E);
        Assert.Equal(GameState.ACCUMULATING, State);
        // The spring target follows the last thrust announced. A thrust of 0.5 would put it at 20
        // + 30 = 50; this is checked to 3 decimal places.
        Assert.Equal(20f + 60f * thrust, SpringTarget, 3);

        scene.Run(0.1f);
        Assert.Equal(GameState.FIRED, State);
        // 0.8 × 0.58 = 0.464, checked to 2 decimal places.
        Assert.Equal(0.8f * 0.58f, fired, 2);
        Assert.Equal(-10f, SpringTarget);
        // The stub's Color multiply scales alpha too, so this is (0.25, 0, 0, 0.25).
        Assert.Equal(Color.red * 0.25f, HammerMaterial.GetColor("_EmissionColor"));
        Assert.True(HammerMaterial.IsKeywordEnabled("_EMISSION"));

        List<float> powers = new List<float>();
        scene.player.OnEmgPowerReceived.AddListener(powers.Add);
        // Per the Scene's note, the player caps power at 1.0, so "5" gives 1.0.
        scene.player.OnJavaEmgPowerReceived("5");
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");      // a comma-decimal locale
        // Under de-DE, "0.8" must still give 0.8, so the parse cannot follow the current culture.
        scene.player.OnJavaEmgPowerReceived("0.8");
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(new[] { 1.0f, 0.8f }, powers);
    }

    [Fact]
    public void PowerHeldOnFiresAfterAccumulateTime()
    {
        scene.Run(3f, KeyCode.E);
        Assert.Equal(new[] { GameState.WAITING, GameState.ACCUMULATING, GameState.FIRED }, states);
        // 2 to 2.05 s is 100 to about 102 steps. The slack covers float error in Time.time, which
        // gains 0.02 each step.
        Assert.InRange(stateTimes[2] - stateTimes[1], 2f, 2.05f);
    }

    [Fact]
    public void HammerOnTheBoardReleasesTheBallOnlyWhenFired()
    {
        scene.Run(0.1f);
        // Hit sends OnCollisionEnter to the second object and then to the first, with a relative
        // velocity of (4, 0, 0).
        scene.Hit("Hammer", "PivotBoard", 4f);
        Assert.Equal(RigidbodyConstraints.FreezeAll, Ball.constraints);

        Fire();
        scene.Hit("Hammer", "Target", 4f);
        Assert.Equal(RigidbodyConstraints.FreezeAll, Ball.constraints);
        scene.Hit("Hammer", "PivotBoard", 4f);
        Assert.Equal(RigidbodyConstraints.None, Ball.constraints);
    }

    [Fact]
    public void TargetVibratesOnEveryHitAndSoundsOnlyAboveTwo()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        // Debug.Log and the stub's Vibrate write to Console.Out, so output is captured here and
        // put back in finally for the tests that follow.
        Console.SetOut(log);
        try
        {
            AudioSource audioSource = GameObject.Find("Target").GetComponent<AudioSource>();
            scene.Run(0.1f);
            scene.Hit("Ball(Clone)", "Target", 2f);
            Assert.Contains("Vibrated", log.ToString());
            Assert.False(audioSource.isPlaying);
            scene.Hit("Ball(Clone)", "Target", 3f);
            // Split gives one more piece than there are matches, so 3 pieces mean 2 vibrations.
            Assert.Equal(2, log.ToString().Split("Vibrated").Length - 1);
            Assert.True(audioSource.isPlaying);
        }
        finally
        {
            Console.SetOut(console);
        }
    }

    [Fact]
    public void MissStartsANewRoundOnceFallTimeHasPassedAndPowerIsLow()
    {
        Fire();
        GameObject firstBall = GameObject.Find("Ball(Clone)");
        // 6.5 s is 325 steps with E held, and the round stays FIRED. The 5 steps without E that
        // follow start a new round.
        scene.Run(6.5f, KeyCode.E);
        Assert.Equal(GameState.FIRED, State);

        scene.Run(0.1f);
        Assert.Equal(GameState.WAITING, State);
        Assert.NotSame(firstBall, GameObject.Find("Ball(Clone)"));
        Assert.Equal(5f, SpringTarget);
        Assert.Equal(Color.green * 0.25f, HammerMaterial.GetColor("_EmissionColor"));
        Assert.True(HammerMaterial.IsKeywordEnabled("_EMISSION"));
    }

    [Fact]
    public void BounceStartsANewRoundPostBounceTimeLaterOncePowerIsLow()
    {
        scene.Run(0.1f);
        scene.Hit("Ball(Clone)", "Target", 3f);
        Assert.Equal(new[] { GameState.WAITING }, states);

        Fire();
        GameObject firstBall = GameObject.Find("Ball(Clone)");
        scene.Hit("Ball(Clone)", "Target", 3f);
        Assert.Equal(GameState.BOUNCED, State);
        // Next come 95 steps without E and then 25 with it. 2.4 s after the bounce the round is
        // still BOUNCED while E is held, and the 5 steps after the release bring WAITING.
        scene.Run(1.9f);
        Assert.Equal(GameState.BOUNCED, State);
        scene.Run(0.5f, KeyCode.E);
        Assert.Equal(GameState.BOUNCED, State);

        scene.Run(0.1f);
        Assert.Equal(GameState.WAITING, State);
        Assert.NotSame(firstBall, GameObject.Find("Ball(Clone)"));
    }

    [Fact]
    public void KeyAndBackEndBothClick()
    {
        int clicks = 0;
        scene.player.OnEmgClickReceived.AddListener(() => clicks++);
        // C held for 5 steps counts as one click, not one for each step.
        scene.Run(0.1f, KeyCode.C);
        Assert.Equal(1, clicks);
        GameObject.Find("Player").SendMessage("OnJavaClickReceived");
        Assert.Equal(2, clicks);
    }

    [Fact]
    public void AndroidKeepsTheScreenAwakeAndEscapeQuits()
    {
        scene.Step(KeyCode.Escape);
        scene.Step();
        Assert.Equal(0, Screen.sleepTimeout);
        Assert.False(scene.quit);

        // The Scene constructor sets the platform to LinuxPlayer, so Android is set after it. The
        // constructor also clears liveObjects, so only the new scene's objects step.
        Scene android = new Scene("0.8");
        Application.platform = RuntimePlatform.Android;
        android.Step(KeyCode.Escape);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        android.Step();
        // quitting is static and each Scene adds a handler to it, so this quit sets the first
        // scene's quit too.
        Assert.True(android.quit);
    }
}
