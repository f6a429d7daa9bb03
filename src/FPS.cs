/*
 * Shows the mean framerate of each half-second interval, with two decimals, in a Text on the same
 * GameObject, by averaging the per-frame rates taken in Update.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    float updateInterval = 0.5f;
    float accum = 0f;
    int frames = 0;
    float timeleft;
    Text text;

    void Start()
    {
        text = GetComponent<Text>();
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            text.text = "FPS: " + (accum / frames).ToString("f2");
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
        }

    }
}
