/*
 * Starts the assigned Benchmarker with this appID on Start and stops it after runtime seconds,
 * which can send the report.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestBenchmark : MonoBehaviour
{
    public int appID;
	public Benchmarker benchmarker;
	public float runtime = 3.0f;
	void Start ()
	{
        benchmarker.appID = appID;
		benchmarker.StartBenchmark();
		StartCoroutine(stopBenchmarkAfterSeconds(runtime));
	}

	IEnumerator stopBenchmarkAfterSeconds(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		benchmarker.StopBenchmark();
	}
}
