/*
 * Collects one benchmark result for sending to a web backend. The caller fills the URL, app ID and
 * FPS fields, CreateReport gathers the device specs, quality level and platform, and submissionURL
 * joins everything into one query string. CreateReport must run before submissionURL, because
 * specs is null until then. String values are URL-escaped as they are gathered, while the numeric
 * values are appended unescaped.
 */
using UnityEngine;

public class BenchmarkReport : ScriptableObject {
    public int appID;
    public string url;
    public int avgFPS;
    public int minFPS;
    public int maxFPS;
    string qualityLevel;
    string platform;
    public SystemSpecs specs;

    public BenchmarkReport() {
    }

    public void CreateReport() {
        specs = new SystemSpecs();
        specs.getSpecs();
        formatForWeb(specs);
		getQualityLevel();
        getPlatform();
    }

	/// <summary>
	/// Escapes the spec strings in place on the passed object, so the returned reference is that
	/// same object.
	/// </summary>
	SystemSpecs formatForWeb(SystemSpecs specs) {
        specs.systemID = WWW.EscapeURL(specs.systemID);
        specs.systemOS = WWW.EscapeURL(specs.systemOS);
        specs.deviceModel = WWW.EscapeURL(specs.deviceModel);
        specs.cpuName = WWW.EscapeURL(specs.cpuName);
        specs.gpuName = WWW.EscapeURL(specs.gpuName);
        return specs;	
	}

    void getQualityLevel()
    {
        var currentQualityLevel = QualitySettings.GetQualityLevel();
        // Each index is compared with the current level before indexing, so qualityLevel gets the
        // escaped name at that index; for example, level 2 picks names[2].
        for (int i = 0; i <= QualitySettings.names.Length; i++)
        {
            if (currentQualityLevel == i)
            {
                qualityLevel = WWW.EscapeURL(QualitySettings.names[i]);
            }
        }
    }

    void getPlatform()
    {
        // On a platform not listed here, platform keeps its old value, which is null on a first
        // report and is then appended as an empty value.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.WindowsEditor)
		{
            platform = "PC";
		}
        if (Application.platform == RuntimePlatform.Android)
        {
            platform = "Android";
        }
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor)
        {
            platform = "Mac";
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            platform = "iOS";
        }      
    }

    public string submissionURL() {
        //append specs
        string submissionURL = url + "?systemID=" + specs.systemID + "&systemOS=" + specs.systemOS + 
        "&deviceModel=" + specs.deviceModel + "&cpuName=" + specs.cpuName + "&systemMemSize=" + specs.systemMemSize +
        "&gpuName=" + specs.gpuName + "&gpuMemSize=" + specs.gpuMemSize + "&graphicsShaderLevel=" + specs.graphicsShaderLevel;
        
        //append report
        submissionURL += "&appID=" + appID + "&platform=" + platform + "&qualityLevel=" + qualityLevel + "&avgFPS=" + avgFPS +
        "&minFPS=" + minFPS + "&maxFPS=" + maxFPS;

        return submissionURL;
    }
}
