using StylizedWaterShader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job of the scene, run through the stand-in's frame loop with fixed frame times.
/// </summary>
public class JobTests
{
    public JobTests() => Engine.Reset();

    static void Play(int frames, float seconds = 1 / 64f)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(seconds);
        }
    }

    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    static MeshRenderer Rendered(string name = "Rendered") 
    {
        var renderer = new GameObject(name).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = Mat(name);
        return renderer;
    }

    static StylizedWater Water() => Rendered("Water").gameObject.AddComponent<StylizedWater>();

    [Fact]
    public void SpaceFlipsTheTargetAndReturnFlipsTheReflection()
    {
        var water = Water();
        var target = new GameObject("Target");
        water.gameObject.AddComponent<RunTimeToggles>().targetObject = target;

        Input.Press(KeyCode.Space);
        Input.Press(KeyCode.Return);
        Play(2);
        Assert.False(target.activeSelf);
        Assert.True(water.GetComponent<MeshRenderer>().sharedMaterial.IsKeywordEnabled("_REFLECTION"));

        Input.Press(KeyCode.Space);
        Play(1);
        Assert.True(target.activeSelf);
        Assert.True(water.useReflection);
    }
}
