/*
 * Runs a framerate counter on every frame. Each updateInterval it turns the mean of the per-frame
 * rates into an integer reading, updates min, max and a running average, and writes the summary to
 * FPSStat and, if set, to UIText.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
    public Text UIText;
    public string FPSStat;

    [Header("Framerate")]
    public int currentFPS = 60;
    public float updateInterval = 0.5f;
    private int maxFPS = 0;
    private int minFPS = 999;
    private int avgFPS = 0;
    private float accum = 0f;
    private int frames = 0;
    private float timeleft;
    private int qty = 0;
    private float m_averageFPS;

    void Update()
    {
        // timeleft starts at 0, so the first interval ends on the first frame and its reading
        // comes from that frame alone.
        timeleft -= Time.deltaTime;
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if (timeleft <= 0.0)
        {
            currentFPS = Mathf.FloorToInt(accum / frames);

            if (currentFPS < minFPS)
            {
                minFPS = currentFPS;
            }
            if (currentFPS > maxFPS)
            {
                maxFPS = currentFPS;
            }
            ++qty;
            m_averageFPS = m_averageFPS + ((currentFPS - m_averageFPS) / qty);
            avgFPS = Mathf.FloorToInt(m_averageFPS);
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
            FPSStat = "[FPS: " + currentFPS + "] Min: " + minFPS + " Max: " + maxFPS + " Avg: " + avgFPS;
            if (UIText)
            {
                UIText.text = FPSStat;
            }
        }
    }
}
