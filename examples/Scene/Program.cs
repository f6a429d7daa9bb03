// The host for the scripts in src/: it builds one scene from their real classes, wires their fields
// as an inspector would, plays frames on the engine stand-in, takes the commands of standard input
// and prints what the screen would show.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using StylizedWaterShader;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Every placeholder from Placeholder lands here, so Show still lists materials that no
    /// renderer holds, such as Material 2 to 4 and the caustics projector material.
    /// </summary>
    static readonly List<Material> materials = new List<Material>();
    /// <summary>
    /// The property names Show prints for each material; slide adds "_" plus the slider name, and
    /// the set keeps a repeated slide from printing the property twice.
    /// </summary>
    static readonly HashSet<string> properties = new HashSet<string> { "_LightingMethod", "_CausticsTex", "_DepthTexture" };

    static void Main(string[] args)
    {
        // The first argument becomes the Benchmarker's url; without one the url is an empty
        // string.
        Build(args.Length > 0 ? args[0] : "");
        // The scene plays its first frame on load, so every Start has run before any input comes.
        Engine.Frame(1 / 60f);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Splits into at most three parts, so the third keeps any spaces it holds: "call A.B x
            // y" gives "call", "A.B" and "x y". Empty entries are dropped, so runs of spaces
            // between the first words don't count, and an empty line gives no words at all.
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            try
            {
                // A command that throws prints its message and skips Show; Run throws before its
                // closing Frame, so no frame plays for it.
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine($"Cannot read \"{line}\": {e.Message}");
                continue;
            }
            Show();
        }
    }

    /// <summary>
    /// The new GameObject registers itself in Engine.scene and gets its Transform first, so objects
    /// appear in Show in the order Build makes them.
    /// </summary>
    static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>
    /// A blank placeholder material, named for its role.
    /// </summary>
    static Material Placeholder(string role)
    {
        // Naming the material for its role makes Show print "Water" or "Material 1" rather than
        // the shared shader name.
        var mat = new Material(Shader.Find("Standard")) { name = role };
        materials.Add(mat);
        return mat;
    }

    static void Build(string url)
    {
        var camera = Add<Camera>("Main Camera");
        camera.gameObject.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        var depth = camera.gameObject.AddComponent<CustomDepthBuffer>();

        var water = Add<StylizedWater>("Water");
        // One placeholder goes both to the water's renderer and to the depth buffer's targetMat.
        // Whatever either script writes, the other sees. The MeshRenderer exists because
        // StylizedWater requires one.
        depth.targetMat = water.GetComponent<MeshRenderer>().sharedMaterial = Placeholder("Water");
        // With the water at the origin, this box spans -5..5 on x and y and -0.5..0.5 on z. A
        // click at (640, 360), the centre of the 1280x720 screen, casts along +z from the camera
        // at (0, 0, -10) and meets the box's near face at z = -0.5.
        water.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 10, 1);
        water.gameObject.AddComponent<ShaderKeywordSwitch>();
        var demo = water.gameObject.AddComponent<SWS_MobileDemo>();
        demo.sws = water;
        demo.normalBtnText = Add<Text>("Normals Button");
        demo.lightingBtnText = Add<Text>("Lighting Button");

        var caustics = Add<CausticsRenderer>("Caustics");
        caustics.causticsProjectorMat = Placeholder("Caustics Projector");
        var toggles = water.gameObject.AddComponent<RunTimeToggles>();
        toggles.sws = water;
        toggles.targetObject = caustics.gameObject;

        var otherWater = Add<StylizedWater>("Water 2");
        otherWater.transform.position = new Vector3(20, 0, 0);
        otherWater.GetComponent<MeshRenderer>().sharedMaterial = Placeholder("Water 2");
        otherWater.gameObject.AddComponent<ExternalReflectionToggle>().water = otherWater;

        Add<StylizedWaterRenderObject>("Mask");

        var renderer = Add<MeshRenderer>("Switcher");
        var switcher = renderer.gameObject.AddComponent<SwitchMaterial>();
        renderer.sharedMaterial = switcher.mat1 = Placeholder("Material 1");
        switcher.mat2 = Placeholder("Material 2");
        switcher.mat3 = Placeholder("Material 3");
        switcher.mat4 = Placeholder("Material 4");
        switcher.gameObject.AddComponent<SwitchShader>();

        var particle = new GameObject("Particle");
        particle.transform.position = new Vector3(0, 1, 0);
        // The template particle is inactive, so the frame loop neither starts nor updates it, and
        // Show lists it as inactive.
        particle.SetActive(false);
        Add<LPP_ClickSpawnParticle>("Spawner").particle = particle;

        var benchmarker = Add<Benchmarker>("Benchmark");
        benchmarker.url = url;
        // The Text sits on a child object, not on the benchmarker's own object, so only a search
        // through children such as GetComponentInChildren finds it.
        Add<Text>("Benchmark Text").transform.parent = benchmarker.transform;
        var test = benchmarker.gameObject.AddComponent<TestBenchmark>();
        test.appID = 1;
        test.runtime = 3;
        test.benchmarker = benchmarker;

        Add<Text>("FPS").gameObject.AddComponent<FPS>();
        var counter = Add<FPSCounter>("FPS Counter");
        counter.UIText = counter.gameObject.AddComponent<Text>();
    }

    /// <summary>
    /// One command: its input is given, then the next frame plays.
    /// </summary>
    static void Run(string[] words)
    {
        // A missing word gives null, and Number(null) then throws, which Main reports.
        string arg = words.ElementAtOrDefault(1), rest = words.ElementAtOrDefault(2);
        switch (words.FirstOrDefault())
        {
            case "run":
                // Returns at once, because Play has already played its frames and the shared Frame
                // at the end would add one more.
                Play(Number(arg));
                return;
            case "key":
                // Key names are case-sensitive: "key Space" works, "key space" throws. The press
                // lasts only for the frame below, because Frame clears all keys at its end.
                Input.Press(Enum.Parse<KeyCode>(arg));
                break;
            case "click":
                // The position is in screen pixels. ScreenPointToRay treats (640, 360) as the
                // centre of the view.
                Input.mousePosition = new Vector3(Number(arg), Number(rest), 0);
                Input.Press(KeyCode.Mouse0);
                break;
            case "call":
                // The path "Type.member" names the first component of that type in scene order.
                var (target, name) = Member(arg);
                var method = target.GetType().GetMethod(name);
                // Every parameter gets the same rest text, converted to its own type, so a method
                // with no parameters ignores rest. GetMethod gives null for a missing or
                // non-public name and throws when the name is overloaded.
                method.Invoke(target, method.GetParameters().Select(p => Convert(rest, p.ParameterType)).ToArray());
                break;
            case "slide":
                // Reuses a Slider whose object has this name, or makes a new object with one. The
                // ?. is needed because most objects have no Slider.
                var slider = Engine.scene.Select(g => g.GetComponent<Slider>()).FirstOrDefault(s => s?.name == arg) ?? Add<Slider>(arg);
                slider.value = Number(rest);
                // "slide Foo 0.5" adds "_Foo", so from now on Show prints that property for every
                // material.
                properties.Add("_" + arg);
                ((SwitchShader)Find(typeof(SwitchShader))).setShaderValue(slider);
                break;
            case "set":
                (target, name) = Member(arg);
                var field = target.GetType().GetField(name);
                field.SetValue(target, Convert(rest, field.FieldType));
                // The OnValidate message goes to each component of the target's object that has
                // that method.
                target.gameObject.SendMessage("OnValidate");
                break;
            default:
                // An empty line ends here too, since FirstOrDefault gives null for no words.
                throw new FormatException("the commands are run, key, click, call, slide and set");
        }
        Engine.Frame(1 / 60f);
    }

    /// <summary>
    /// Plays frames in real time, paced near 60 a second, each with its measured length.
    /// </summary>
    static void Play(float seconds)
    {
        var clock = Stopwatch.StartNew();
        double last = 0;
        // "run 0" or a negative time plays no frame, because last starts at 0. "run 1" plays about
        // 60 frames.
        for (int frame = 1; last < seconds; frame++)
        {
            // Frame n is due n/60 s after the start; when a frame runs late, the sleep is 0 and
            // the next deltaTime comes out longer.
            Thread.Sleep(Math.Max(0, (int)(frame * 1000 / 60.0 - clock.ElapsedMilliseconds)));
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
        }
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same in any locale.
    /// </summary>
    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    static object Convert(string text, Type type) =>
        type.IsEnum ? Enum.Parse(type, text) : System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);

    /// <summary>
    /// The first match in scene order wins. With no match, First throws.
    /// </summary>
    static Component Find(Type type) => Engine.scene.Select(g => g.GetComponent(type)).First(c => c != null);

    static (Component, string) Member(string path)
    {
        var parts = path.Split('.');
        // Types are matched by simple name among the scripts' assembly, the one that holds
        // Benchmarker. Single throws when no type or two types have the name, and a path without a
        // dot throws on parts[1]. "StylizedWater.useReflection" reaches "Water", not "Water 2".
        return (Find(typeof(Benchmarker).Assembly.GetTypes().Single(t => t.Name == parts[0])), parts[1]);
    }

    static string Name(Material mat) => mat == null ? "none" : mat.name ?? mat.shader.name;

    static string Describe(Texture texture) =>
        $"{texture.name ?? texture.GetType().Name} {texture.width}x{texture.height} {(texture as RenderTexture)?.format}".TrimEnd();

    /// <summary>
    /// What the screen would show: each object, its Text, status and renderer, then each material.
    /// </summary>
    static void Show()
    {
        foreach (var g in Engine.scene)
        {
            var p = g.transform.position;
            Console.WriteLine($"{g.name}: {(g.activeSelf ? "active" : "inactive")} at ({p.x}, {p.y}, {p.z})");
            if (g.GetComponent<Text>() is Text text)
                Console.WriteLine($"  Text: {text.text}");
            if (g.GetComponent<Benchmarker>() is Benchmarker benchmarker)
                Console.WriteLine($"  Benchmarker.status: {benchmarker.status}");
            if (g.GetComponent<Renderer>() is Renderer r)
                Console.WriteLine($"  Renderer: {Name(r.sharedMaterial)}, shadows {r.shadowCastingMode}, motion vectors {r.motionVectorGenerationMode}, light probes {r.lightProbeUsage}");
        }
        // Union adds materials that renderers hold but Placeholder did not make, and drops
        // duplicates, so each material prints once.
        foreach (var mat in materials.Union(Engine.scene.Select(g => g.GetComponent<Renderer>()?.sharedMaterial)).Where(m => m != null))
        {
            // A texture wins over a float of the same name. Floats that are unset or 0 are left
            // out, so a property prints only once it has a nonzero value or a texture.
            var set = properties.Select(n => mat.GetTexture(n) is Texture t ? $"{n}={Describe(t)}" : mat.GetFloat(n) != 0 ? $"{n}={mat.GetFloat(n)}" : null);
            Console.WriteLine($"Material {Name(mat)} ({mat.shader.name}): keywords [{string.Join(" ", mat.shaderKeywords)}] {string.Join(" ", set.Where(s => s != null))}");
        }
    }
}
