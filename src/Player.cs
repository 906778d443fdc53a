using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

public class Player : MonoBehaviour
{
    [System.Serializable]
    public class OnEmgPowerReceivedEvent : UnityEvent<float> { }

    public UnityEvent OnEmgClickReceived;                             // foward java event to Unity  
    public OnEmgPowerReceivedEvent OnEmgPowerReceived;                // This is the same thing with the “power” as a float

    /// <summary>
    /// Must parse as a float or each press only logs an error and no power is sent.
    /// </summary>
    public string testPowerString;                                    // power to be sent with emg Event

    // Start is called before the first frame update
    void Start()
    {
        // Android only: keeps the screen awake during long hands-free sessions.
        if (Application.platform == RuntimePlatform.Android)
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.E))
        {
            // Sent every frame the key is held, so receivers keep seeing the last power until
            // release sends zero.
            OnJavaEmgPowerReceived(testPowerString);
        }
        else if (Input.GetKeyUp(KeyCode.E))
        {
            OnJavaEmgPowerReceived("0.0");
        }

        if (Input.GetKeyDown(KeyCode.C))
        {
            OnJavaClickReceived();
        }

        if (Application.platform == RuntimePlatform.Android)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                Application.Quit();
                return;
                }
        }
    }

    public void OnJavaEmgPowerReceived(string powerString)
    {
        // Power strings use a dot, so they parse the same whatever the device's locale.
        if (float.TryParse(powerString, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float power))
        {
            // Power is capped at 1.0 with no lower bound; negative values pass through unchanged.
            power = System.Math.Min(1.0f, power);   // else the hammer gets stuck

            OnEmgPowerReceived.Invoke(power);
        }
        else
            Debug.Log("Could not parse power: " + powerString);
    }

    public void OnJavaClickReceived()
    {
        Debug.Log("Click received");
        OnEmgClickReceived.Invoke();
    }

}
