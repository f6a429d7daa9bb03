/*
 * Measures framerate while a run is active and, when the run stops, sends the results to a backend
 * as a GET request. Update samples frames through saveFPS only while isRunning is set.
 * StartBenchmark sets it when the environment setting allows the current context, and
 * StopBenchmark clears it, copies the stats into a BenchmarkReport and starts the sendReport
 * coroutine. The min, max and average fields are shared across runs, since nothing here resets
 * them. Each step is logged into status.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Device agnostic framerate calculator + server side reporting
/// </summary>
/// 

[HelpURL("http://benchmarks.example/backend/benchmarker/viewreports.php")]
public class Benchmarker : MonoBehaviour
{
    /// <summary>
    /// Latest log line to see whats going on
    /// </summary>
    [Header("Log")]
    public string status = "Idle...";

    /// <summary>
    /// Framerate stats
    /// </summary>
    [Header("Framerate")]
    public int currentFPS = 60;
    public float updateInterval = 0.5f;
    private int maxFPS = 0;
    private int minFPS = 999;
    private int avgFPS = 0;
    private float accum = 0f;
    private int frames = 0;
    private float timeleft;

    /// <summary>
    /// Backend
    /// </summary>
    [Header("Backend")]
    public int appID;
    [TextArea]
    public string url;
    public enum BenchmarkEnvironment
    {
        PlayerOnly,
        EditorOnly,
        EditorAndPlayer,
    }
    public BenchmarkEnvironment environment;
    [Space]
    BenchmarkReport report;

    /// <summary>
    /// UI output
    /// </summary>
    Text UIText;

    bool isRunning = false;
    private int qty = 0;
    private float m_averageFPS;

    void Start()
    {
        timeleft = updateInterval;
        if (GetComponentInChildren<Text>())
        {
            UIText = GetComponentInChildren<Text>();
        }
    }

    void Update()
    {
        if (isRunning)
        {
            saveFPS();
        }
    }

    void saveFPS()
    {
        timeleft -= Time.deltaTime;
        // Adds this frame's rate, scaled by timeScale. For example, frames of 0.02 s and 0.04 s
        // add 50 and 25, so the interval reading is floor(75 / 2) = 37.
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
            // Keeps a running mean of the interval readings: readings of 60 then 30 give 60, then
            // 60 + (30 - 60) / 2 = 45.
            m_averageFPS = m_averageFPS + ((currentFPS - m_averageFPS) / qty);
            avgFPS = Mathf.FloorToInt(m_averageFPS);
            timeleft = updateInterval;
            accum = 0.0f;
            frames = 0;
            if (UIText)
            {
                UIText.text = "[FPS: " + currentFPS + "] Min: " + minFPS + " Max: " + maxFPS + " Avg: " + avgFPS;
            }
        }
    }

    public void StartBenchmark()
    {
        // && binds tighter than ||, so this reads as three alternatives: always, editor-only while
        // in the editor, or player-only outside it.
        if (environment == BenchmarkEnvironment.EditorAndPlayer ||
            environment == BenchmarkEnvironment.EditorOnly && Application.isEditor ||
            environment == BenchmarkEnvironment.PlayerOnly && !Application.isEditor)
        {
            isRunning = true;
            Log("Benchmark started", false);
        }
    }

    public void StopBenchmark()
    {
        if (!isRunning)
        {
            return;
        }
        isRunning = false;
        Log("Benchmark stopped", false);

        // The report is created once and reused by later stops.
        if (report == null) {
            report = new BenchmarkReport();
        }
        report.url = url;
        report.appID = appID;
        report.avgFPS = avgFPS;
        report.minFPS = minFPS;
        report.maxFPS = maxFPS;

        // The stats are copied before this check, so an empty URL still leaves them on the report
        // but sends nothing.
        if (url == string.Empty)
        {
            Log("Destination URL is not set. Report not sent", true);
            return;
        }

        report.CreateReport();
        StartCoroutine(sendReport(report));
    }

    IEnumerator sendReport(BenchmarkReport report)
    {
        var submissionURL = report.submissionURL();
        if (submissionURL == string.Empty)
        {
            yield return null;
        }

        WWW www = new WWW(submissionURL);
        Log("Sending benchmark report...");
        yield return www;
        if (www.error == null)
        {
            Log("Benchmark report sent!");
        }
        else
        {
            Log("Benchmark submission error: " + www.error, true);
        }
    }

/// <summary>
/// Log output
/// </summary>
/// <param name="text">Text.</param>
/// <param name="isError">If set to <c>true</c> is error.</param>
    void Log(string text, bool isError = false, bool debuglog = false)
    {
        var t = "[" + System.DateTime.Now.ToString("HH:mm:ss") + "] " + text;
        // Non-error lines reach the console only when debuglog is true, which none of the calls
        // here pass; status gets the timestamped line in every case.
        if (!isError && debuglog)
        {
            Debug.Log(t);
        }
        if (isError)
        {
            Debug.LogError(t);
        }
        status = t;
    }
}
