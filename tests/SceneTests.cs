/*
 * Exercises the scene's Unity components through Engine, which each test resets and then drives
 * with Engine.Frame at fixed frame times, so every rate the tests assert follows from those times.
 * Helpers build objects, materials and a Benchmarker with its Text child. Tests then set fields,
 * press keys through Input, play frames, and read back status strings, material keywords, textures
 * and scene objects. Engine, Input, Application and QualitySettings are used as static state
 * shared across tests, so parallel runs are turned off and the constructor resets the engine. One
 * test also opens a local HTTP listener to receive a benchmark report.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using StylizedWaterShader;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Xunit;
using Environment = Benchmarker.BenchmarkEnvironment;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// What the scene does, run through the stand-in's frame loop with fixed frame times.
/// </summary>
public class SceneTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this resets the shared engine before every
    /// test runs.
    /// </summary>
    public SceneTests() => Engine.Reset();

    /// <summary>
    /// Runs the given number of frames, each lasting seconds; the default of 1/64 s makes each
    /// frame read as 64 FPS, so Play(64) spans exactly one second of frame time.
    /// </summary>
    static void Play(int frames, float seconds = 1 / 64f)
    {
        for (int i = 0; i < frames; i++)
        {
            Engine.Frame(seconds);
        }
    }

    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    /// <summary>
    /// Creates a fresh GameObject on each call, so each component gets its own object unless a test
    /// adds to an existing one.
    /// </summary>
    static T Add<T>(string name = "Object") where T : Component => new GameObject(name).AddComponent<T>();

    static MeshRenderer Rendered()
    {
        var renderer = Add<MeshRenderer>();
        renderer.sharedMaterial = Mat("Water");
        return renderer;
    }

    /// <summary>
    /// Puts StylizedWater on the same object as the renderer and returns that renderer's material,
    /// where tests read the water's settings back as keywords and floats.
    /// </summary>
    static Material Water(out StylizedWater water)
    {
        var renderer = Rendered();
        water = renderer.gameObject.AddComponent<StylizedWater>();
        return renderer.sharedMaterial;
    }

    /// <summary>
    /// A Benchmarker with its Text on a child object, as the scene has it.
    /// </summary>
    static Benchmarker Benchmark(out Text text)
    {
        var benchmarker = Add<Benchmarker>();
        text = Add<Text>();
        text.transform.parent = benchmarker.transform;
        return benchmarker;
    }

    [Fact]
    public void TestBenchmarkRunsForItsRuntime()
    {
        var benchmarker = Benchmark(out var text);
        var test = benchmarker.gameObject.AddComponent<TestBenchmark>();
        test.appID = 7;
        test.runtime = 1;
        test.benchmarker = benchmarker;

        // 64 frames of 1/64 s make the one second of runtime set above; the run is still going and
        // already shows its first reading, and the next frame ends it.
        Play(64);
        Assert.Equal(7, benchmarker.appID);
        Assert.EndsWith("] Benchmark started", benchmarker.status);
        Assert.Equal("[FPS: 64] Min: 64 Max: 64 Avg: 64", text.text);
        // Ending the run tries to send a report, and with no url set the status says so instead.
        Play(1);
        Assert.EndsWith("] Destination URL is not set. Report not sent", benchmarker.status);
    }

    [Fact]
    public void EnvironmentDecidesWhereARunStarts()
    {
        foreach (var editor in new[] { false, true })
        {
            foreach (var environment in Enum.GetValues<Environment>())
            {
                Application.isEditor = editor;
                var benchmarker = Benchmark(out _);
                benchmarker.environment = environment;
                benchmarker.StartBenchmark();
                // A run starts under EditorAndPlayer everywhere, under EditorOnly only in the
                // editor, and under any other environment only outside it, because comparing
                // (environment == EditorOnly) with editor is true in exactly those cases.
                bool runs = environment == Environment.EditorAndPlayer || (environment == Environment.EditorOnly) == editor;
                Assert.Equal(runs, benchmarker.status.EndsWith("] Benchmark started"));
            }
        }
    }

    [Fact]
    public void StatsFollowChangingReadingsAndASecondRunGoesOn()
    {
        var benchmarker = Benchmark(out var text);
        Play(1);
        benchmarker.StartBenchmark();
        // Half a second at 64 FPS and then half a second at 32 FPS: the expected Avg 48 is the
        // mean of the two rates, (64 + 32) / 2.
        Play(32);
        Play(16, 1 / 32f);
        Assert.Equal("[FPS: 32] Min: 32 Max: 64 Avg: 48", text.text);
        benchmarker.StopBenchmark();
        // These eight frames fall while the benchmark is stopped; the next start keeps the earlier
        // Min and Max.
        Play(8);
        benchmarker.StartBenchmark();
        // Half a second at 8 FPS: Avg 34 is the mean of the three rates 64, 32 and 8, 104 / 3 =
        // 34.67, shown without its fraction, and Max stays 64 from the first run.
        Play(4, 1 / 8f);
        Assert.Equal("[FPS: 8] Min: 8 Max: 64 Avg: 34", text.text);
    }

    [Fact]
    public void ReportReachesTheServerOrSaysWhyNot()
    {
        // Binding port 0 lets the OS pick a free port, and stopping the listener at once leaves a
        // URL with nothing listening, so the first report ends in a submission error.
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        // The report's platform and quality fields are checked against these values at the end:
        // Android, and level 2, which is expected as Medium.
        Application.platform = RuntimePlatform.Android;
        QualitySettings.SetQualityLevel(2);
        var benchmarker = Benchmark(out _);
        benchmarker.appID = 5;
        benchmarker.url = url + "report";
        Play(1);
        benchmarker.StartBenchmark();
        Play(32);
        benchmarker.StopBenchmark();
        Settle(benchmarker);
        Assert.Contains("] Benchmark submission error: ", benchmarker.status);

        using var server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        // GetContextAsync is called before the run so the listener is already waiting when the
        // report arrives; Result blocks until then.
        var request = server.GetContextAsync();
        benchmarker.StartBenchmark();
        benchmarker.StopBenchmark();
        // Closing the response lets the client's request finish, so the status can move on from
        // sending.
        request.Result.Response.Close();
        Settle(benchmarker);
        Assert.EndsWith("] Benchmark report sent!", benchmarker.status);
        // RawUrl keeps the query as it was sent, so the assertions see the escaping, such as + for
        // the spaces in the GPU name.
        var query = request.Result.Request.RawUrl;
        Assert.StartsWith("/report?systemID=", query);
        Assert.Contains("&gpuName=No+graphics+device&", query);
        // The second run was started and stopped with no frame between, yet the expected stats are
        // still the 64 carried over from the first run.
        Assert.EndsWith("&appID=5&platform=Android&qualityLevel=Medium&avgFPS=64&minFPS=64&maxFPS=64", query);
    }

    static void Settle(Benchmarker benchmarker)
    {
        // Polls up to 500 times, 10 ms apart (about five seconds), while the status still ends
        // with the sending message, and plays a frame each time. It returns early once the status
        // changes, and the caller's assertion catches a status that never does.
        for (int i = 0; i < 500 && benchmarker.status.EndsWith("Sending benchmark report..."); i++)
        {
            Thread.Sleep(10);
            Play(1);
        }
    }

    [Fact]
    public void ReportNamesPlatformsAndEscapesTextOnce()
    {
        var report = new BenchmarkReport();
        // Each platform is expected to map to the name paired with it; the Windows player and
        // editor share one name, and so do the two macOS variants.
        var names = new[] { (RuntimePlatform.WindowsPlayer, "PC"), (RuntimePlatform.WindowsEditor, "PC"), (RuntimePlatform.Android, "Android"),
            (RuntimePlatform.OSXPlayer, "Mac"), (RuntimePlatform.OSXEditor, "Mac"), (RuntimePlatform.IPhonePlayer, "iOS"), (RuntimePlatform.LinuxPlayer, "iOS") };
        foreach (var (platform, name) in names)
        {
            Application.platform = platform;
            // CreateReport is called again for every platform, and submissionURL is expected to
            // carry the name between & separators.
            report.CreateReport();
            Assert.Contains("&platform=" + name + "&", report.submissionURL());
        }
        // Text is escaped once: each space becomes a single +, with no further escaping of the +,
        // and the OS string holds no raw space.
        Assert.Equal("No+graphics+device", report.specs.gpuName);
        Assert.DoesNotContain(" ", report.specs.systemOS);
    }

    [Fact]
    public void FpsShowsTheMeanRateOfEachHalfSecond()
    {
        var text = Add<Text>();
        text.gameObject.AddComponent<FPS>();
        // After frames of 0.25 s and 0.125 s only 0.375 s have passed, so nothing is shown yet.
        Engine.Frame(0.25f);
        Engine.Frame(0.125f);
        Assert.Equal("", text.text);
        // This frame brings the total to 0.5 s; the shown 6.67 is the mean of the three per-frame
        // rates, (4 + 8 + 8) / 3, while frames per elapsed time would give 6.
        Engine.Frame(0.125f);
        Assert.Equal("FPS: 6.67", text.text);
    }

    [Fact]
    public void FpsCounterCountsFromTheFirstFrame()
    {
        var counter = Add<FPSCounter>();
        counter.UIText = counter.gameObject.AddComponent<Text>();
        // A single 1/8 s frame already yields a full stat line, so the counter needs no warm-up
        // frames.
        Play(1, 1 / 8f);
        Assert.Equal("[FPS: 8] Min: 8 Max: 8 Avg: 8", counter.FPSStat);
        // Half a second at 32 FPS follows: Avg 20 is the plain mean of the two rates 8 and 32, not
        // weighted by how long each one lasted.
        Play(16, 1 / 32f);
        Assert.Equal("[FPS: 32] Min: 8 Max: 32 Avg: 20", counter.UIText.text);
    }

    [Fact]
    public void CausticsRenderIntoTheirOwnTextureAndRemakeItAfterDisable()
    {
        var caustics = Add<CausticsRenderer>();
        caustics.causticsProjectorMat = Mat("Projector");
        // One frame creates the texture and binds it to the projector material under _CausticsTex,
        // expected as 256 by 256, single-channel R8, named SWS_Caustics.
        Play(1);
        var texture = (RenderTexture)caustics.causticsProjectorMat.GetTexture("_CausticsTex");
        Assert.Same(caustics.causticsTex, texture);
        Assert.Equal(("SWS_Caustics", 256, 256, RenderTextureFormat.R8), (texture.name, texture.width, texture.height, texture.format));

        caustics.gameObject.SetActive(false);
        // A destroyed Unity object compares false, so disabling the object must have destroyed the
        // texture.
        Assert.False(texture);
        caustics.gameObject.SetActive(true);
        // A frame is played after re-enabling before a new texture is expected to be bound again.
        Play(1);
        Assert.True(caustics.causticsTex);
        Assert.Same(caustics.causticsTex, caustics.causticsProjectorMat.GetTexture("_CausticsTex"));

        // A texture assigned from outside is expected to stay in place through a disable and
        // enable rather than be replaced.
        var own = caustics.causticsTex = new RenderTexture(64, 64, 0);
        caustics.gameObject.SetActive(false);
        caustics.gameObject.SetActive(true);
        Assert.Same(own, caustics.causticsTex);
    }

    [Fact]
    public void DepthCaptureSetsANewTextureOfTheCameraSizeEachFrame()
    {
        var camera = Add<Camera>();
        // The pixel size set here is the size the depth texture is expected to have.
        camera.pixelWidth = 320;
        camera.pixelHeight = 200;
        var depth = camera.gameObject.AddComponent<CustomDepthBuffer>();
        depth.targetMat = Mat("Water");
        Play(1);
        var first = (Texture2D)depth.targetMat.GetTexture("_DepthTexture");
        Assert.Equal((320, 200, "Render Depth"), (first.width, first.height, depth.depthShader.name));
        // Each frame binds a new Texture2D and destroys the previous one, so the first texture
        // compares false afterwards.
        Play(1);
        Assert.NotSame(first, depth.targetMat.GetTexture("_DepthTexture"));
        Assert.False(first);
        var target = camera.targetTexture;
        // Disabling the object is expected to destroy the camera's target texture too.
        camera.gameObject.SetActive(false);
        Assert.False(target);
    }

    [Fact]
    public void ExternalReflectionToggleDrivesTheWater()
    {
        var mat = Water(out var water);
        var toggle = water.gameObject.AddComponent<ExternalReflectionToggle>();
        toggle.water = water;
        toggle.enableReflection = true;
        // The change shows up only through played frames, as the _REFLECTION keyword on the
        // material.
        Play(2);
        Assert.True(mat.IsKeywordEnabled("_REFLECTION"));
        toggle.enableReflection = false;
        Play(2);
        Assert.False(mat.IsKeywordEnabled("_REFLECTION"));
    }

    [Fact]
    public void ClickSpawnsAParticleWhereTheRayHitsAndNowhereElse()
    {
        var camera = Add<Camera>();
        camera.gameObject.tag = "MainCamera";
        // The camera sits 10 units in front of the unit box at the origin and looks at it along
        // +z.
        camera.transform.position = new Vector3(0, 0, -10);
        Add<BoxCollider>();
        var particle = new GameObject("Particle");
        particle.transform.position = new Vector3(0, 1, 0);
        particle.SetActive(false);
        Add<LPP_ClickSpawnParticle>().particle = particle;

        // The first click uses the initial mouse position, whose ray misses the box, so the scene
        // still holds only its four objects: camera, box, particle and spawner.
        Input.Press(KeyCode.Mouse0);
        Play(1);
        Assert.Equal(4, Engine.scene.Count);
        // The second click aims at 640, 360, where the ray is expected to hit the box's front face
        // at z -0.5.
        Input.mousePosition = new Vector3(640, 360, 0);
        Input.Press(KeyCode.Mouse0);
        Play(1);
        // Index 4 is the object added after those four; it is expected to be active even though
        // the source particle is inactive, with x and z from the hit and y equal to the particle's
        // 1.
        var clone = Engine.scene[4];
        var at = clone.transform.position;
        Assert.Equal(("Particle (Clone)", true, 0f, 1f, -0.5f), (clone.name, clone.activeSelf, at.x, at.y, at.z));
    }

    [Fact]
    public void SpaceFlipsTheTargetAndReturnFlipsTheReflection()
    {
        var mat = Water(out var water);
        var target = new GameObject("Target");
        water.gameObject.AddComponent<RunTimeToggles>().targetObject = target;

        // Both keys are pressed before the same frames: Space hides the target and Return turns
        // reflection on.
        Input.Press(KeyCode.Space);
        Input.Press(KeyCode.Return);
        Play(2);
        Assert.False(target.activeSelf);
        Assert.True(mat.IsKeywordEnabled("_REFLECTION"));
        // A second Space shows the target again and leaves reflection as it was.
        Input.Press(KeyCode.Space);
        Play(1);
        Assert.True(target.activeSelf);
        Assert.True(water.useReflection);
    }

    [Fact]
    public void NormalsButtonFlipsTheNormalMap()
    {
        var mat = Water(out var water);
        var demo = water.gameObject.AddComponent<SWS_MobileDemo>();
        demo.sws = water;
        demo.normalBtnText = Add<Text>();
        // Each call flips the normal map keyword and the button label together, starting from off.
        demo.ToggleNormals();
        Assert.Equal((true, "Normals: ON"), (mat.IsKeywordEnabled("_NORMALMAP"), demo.normalBtnText.text));
        demo.ToggleNormals();
        Assert.Equal((false, "Normals: OFF"), (mat.IsKeywordEnabled("_NORMALMAP"), demo.normalBtnText.text));
    }

    [Fact]
    public void LightingButtonSwitchesBetweenAdvancedAndBasic()
    {
        var mat = Water(out var water);
        var demo = water.gameObject.AddComponent<SWS_MobileDemo>();
        demo.sws = water;
        demo.lightingBtnText = Add<Text>();
        // Any lighting method other than 2 goes to 2 (advanced), and 2 goes to 0 (basic), as the
        // third case, starting from 1, shows.
        foreach (var (from, to, label) in new[] { (0, 2f, "Lighting: ADVANCED"), (2, 0f, "Lighting: BASIC"), (1, 2f, "Lighting: ADVANCED") })
        {
            water.lightingMethod = from;
            demo.ToggleLighting();
            Assert.Equal((to, label), (mat.GetFloat("_LightingMethod"), demo.lightingBtnText.text));
        }
    }

    [Fact]
    public void KeywordSwitchRewritesTheKeywordsEachFrame()
    {
        var renderer = Rendered();
        var keywords = renderer.gameObject.AddComponent<ShaderKeywordSwitch>();
        // The keyword enabled directly on the material is gone after one frame, replaced by the
        // set the component holds, which starts with only _PANNING_SINGLE.
        renderer.sharedMaterial.EnableKeyword("_PANNING_DUAL");
        Play(1);
        Assert.Equal(new[] { "_PANNING_SINGLE" }, renderer.sharedMaterial.shaderKeywords);
        // Each switch flips one of the component's flags; the next frame writes the keywords in
        // this order, with dual panning in place of single.
        keywords.switchSurfaceHighlights();
        keywords.switchIntersection();
        keywords.switchLighting();
        keywords.switchPanningMode();
        Play(1);
        Assert.Equal(new[] { "_SURFACEHIGHLIGHTS", "_INTERSECTION", "_LIGHTING", "_PANNING_DUAL" }, renderer.sharedMaterial.shaderKeywords);
    }

    [Fact]
    public void RenderObjectTakesItsMaskMaterialAndDropsShadowsOnValidate()
    {
        var mask = Add<StylizedWaterRenderObject>();
        var renderer = mask.GetComponent<MeshRenderer>();
        // With the default mask type the renderer gets the shared intersection mask material on
        // the first frame.
        Play(1);
        Assert.Same(StylizedWaterRenderer.intersectionMaskMat, renderer.sharedMaterial);
        // Changing maskType swaps the material on the next frame.
        mask.maskType = StylizedWaterRenderObject.MaskType.Opacity;
        Play(1);
        Assert.Same(StylizedWaterRenderer.opacityMaskMat, renderer.sharedMaterial);
        Assert.NotSame(StylizedWaterRenderer.intersectionMaskMat, renderer.sharedMaterial);
        // OnValidate is sent by hand here, and it turns off shadows, motion vectors and light
        // probes on the renderer.
        mask.gameObject.SendMessage("OnValidate");
        Assert.Equal((ShadowCastingMode.Off, MotionVectorGenerationMode.ForceNoMotion, LightProbeUsage.Off),
            (renderer.shadowCastingMode, renderer.motionVectorGenerationMode, renderer.lightProbeUsage));
    }

    [Fact]
    public void SwitchMatPicksTheSlotOfItsIndexAndIgnoresOthers()
    {
        var renderer = Rendered();
        var switcher = renderer.gameObject.AddComponent<SwitchMaterial>();
        var mats = new[] { switcher.mat1 = Mat("1"), switcher.mat2 = Mat("2"), switcher.mat3 = Mat("3"), switcher.mat4 = Mat("4") };
        Play(1);
        for (int i = 0; i < 4; i++)
        {
            switcher.SwitchMat(i);
            Assert.Same(mats[i], renderer.sharedMaterial);
        }
        // Indices outside 0 to 3 change nothing, leaving mat4 from the last valid call.
        switcher.SwitchMat(4);
        switcher.SwitchMat(-1);
        Assert.Same(mats[3], renderer.sharedMaterial);
    }

    [Fact]
    public void SwitchShaderSetsTheNamedShader()
    {
        var renderer = Rendered();
        var switcher = renderer.gameObject.AddComponent<SwitchShader>();
        Play(1);
        // The shader is looked up by its full name and set on the renderer's shared material.
        switcher.switchShader("Unlit/Color");
        Assert.Equal("Unlit/Color", renderer.sharedMaterial.shader.name);
    }

    [Fact]
    public void SliderSetsThePropertyOfItsName()
    {
        var renderer = Rendered();
        var switcher = renderer.gameObject.AddComponent<SwitchShader>();
        var slider = Add<Slider>("Glossiness");
        slider.value = 0.75f;
        Play(1);
        // The property name is the slider object's name with an underscore in front, so a slider
        // named Glossiness writes _Glossiness.
        switcher.setShaderValue(slider);
        Assert.Equal(0.75f, renderer.sharedMaterial.GetFloat("_Glossiness"));
    }
}
