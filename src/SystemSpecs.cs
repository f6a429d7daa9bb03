/*
 * Holds a snapshot of device and graphics details read from SystemInfo by getSpecs.
 * BenchmarkReport escapes the string fields and sends all of them as query parameters.
 */
using UnityEngine;

public class SystemSpecs : ScriptableObject
{
    public string systemID;
    public string systemOS;
    public string deviceModel;
    public string cpuName;
    public int systemMemSize;
    public string gpuName;
    public int gpuMemSize;
    public int graphicsShaderLevel;

    public void getSpecs()
    {
        systemID = SystemInfo.deviceUniqueIdentifier;
        systemOS = SystemInfo.operatingSystem;
        deviceModel = SystemInfo.deviceModel;
        cpuName = SystemInfo.processorType;
        systemMemSize = SystemInfo.systemMemorySize;
        gpuName = SystemInfo.graphicsDeviceName;
        gpuMemSize = SystemInfo.graphicsMemorySize;
        graphicsShaderLevel = SystemInfo.graphicsShaderLevel;
    }
}
