/*
 * Most of these tests run a HostRun command script and read back its "inspect NAME at ..." lines,
 * parsed with Inspected and N, and its "--- show" sections. Prefs are passed as tab-separated
 * lines. MeowShare instead builds a bare scene of kittens in process and counts Meow starts, and
 * EnemyInTarget_FirstEnemyOnly runs level 23 in process. The static emptyScene flag makes sure the
 * empty scene is added only once per process.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// Jobs 6, 21, 23-26: level start, camera, kittens, story scene, scene fading and the small parts.
public class JobsFTests
{
    /// <summary>
    /// Callers append the level number and a newline to form one int pref line.
    /// </summary>
    const string Unlocked = "int\tLastUnlockedLevel\t";

    static string Run(string commands, string prefs = null, string dir = null) => HostRun.Run(commands, prefs, null, dir);

    // The "inspect NAME at ..." lines of one object, in order.
    static string[] Inspected(string output, string name) =>
        output.Split('\n').Where(l => l.StartsWith("inspect " + name + " at ")).ToArray();

    // The i-th number after a word of an inspect line, or NaN when the word is missing.
    static float N(string line, string word, int i = 0)
    {
        var w = line.Trim().Split(' ');
        int k = Array.IndexOf(w, word);
        // The numbers are parsed with the invariant culture, so "." is the decimal point on any
        // machine. For example, on "inspect Main Camera at 0.00 12.00 -7.00 tilt 60.00", N(line,
        // "at", 1) gives 12.
        return k < 0 ? float.NaN : float.Parse(w[k + 1 + i], CultureInfo.InvariantCulture);
    }

    [Fact]
    public void Job06_LevelStart()
    {
        // The first two Options fields are read back later as the camera volume (0.5) and the
        // canvas volume (0.25).
        string o = Run("wait 1;inspect 2D Canvas;click Level3;wait 0.5;inspect Fade;wait 1;inspect Fade;wait 1;inspect Fade;show;inspect 2D Canvas;" +
            "inspect Main Camera;key escape;wait 3;click Level9;wait 3;show", Unlocked + "9\nstring\tOptions\t0.5*0.25*True*2\nstring\tLevel9\tx\n");
        Assert.All(Inspected(o, "2D Canvas"), canvas => Assert.Equal(0.25f, N(canvas, "volume")));
        var fade = Inspected(o, "Fade");
        // The fourth colour component (i=3) of the fade is mid-range during the first two seconds
        // after the click and off by the third look.
        Assert.InRange(N(fade[0], "colour", 3), 0.1f, 0.9f);
        Assert.InRange(N(fade[1], "colour", 3), 0.1f, 0.9f);
        Assert.Contains(" off ", fade[2]);
        var shows = o.Split("--- show");
        Assert.Contains("text TimeLeft: Time left: 90\n", shows[1]);
        Assert.Contains("sound: Music", shows[1]);
        Assert.DoesNotContain("SaveButton", shows[1]);
        var cam = Inspected(o, "Main Camera")[0];
        // N(cam, "at", 1) is the camera's height, which starts below 12 on the default screen.
        Assert.True(N(cam, "at", 1) < 12, cam);
        Assert.Equal(0.5f, N(cam, "volume"));
        Assert.Contains("text TimeLeft: Time left: 270\n", shows[2]);
        Assert.Contains("text SaveButton/Text: Save", shows[2]);
        Assert.Contains("text LoadButton/Text: Load", shows[2]);
    }

    [Fact]
    public void LevelStart_Level1GetsFullTime_NarrowScreenRaisesCamera_NoSaveButtons()
    {
        string o = Run("wait 1;screen 600 1000;click Level1;wait 3;show;inspect Main Camera;inspect Kitten1", "string\tOptions\t0*0*True*2\n");
        Assert.Contains("text TimeLeft: Time left: 400\n", o);
        // On a narrow 600x1000 screen the camera starts above 12, the opposite of the default
        // screen.
        Assert.True(N(Inspected(o, "Main Camera")[0], "at", 1) > 12);
        Assert.Equal(0f, N(Inspected(o, "Kitten1")[0], "volume"));
        Assert.DoesNotContain("LoadButton", o);
        Assert.DoesNotContain("sound: Music", o);
    }

    [Fact]
    public void Job21_Camera()
    {
        string o = Run("wait 1;click Level10;wait 3;inspect Main Camera;inspect TextOnTop;hold [-] 0.5;inspect Main Camera;inspect TextOnTop;" +
            "hold [+] 1.1;hold [3] 0.5;inspect Main Camera;mouse 0 360;wait 2;inspect Main Camera;wait 1;inspect Main Camera;mouse 640 360;" +
            "hold [8] 2;inspect Main Camera;key [5];inspect Main Camera;screen 1920 800;inspect Main Camera;scroll -4 left shift;inspect Main Camera",
            Unlocked + "10\n");
        var cam = Inspected(o, "Main Camera");
        var text = Inspected(o, "TextOnTop");
        // Expected views in order: 12 at start, 17 after zooming out, 6 with tilt 50 after zooming
        // in, x below -1 with the mouse at the left edge and unchanged a second later, and z
        // within -7 to 5 after [8].
        Assert.Equal(12f, N(cam[0], "at", 1));
        Assert.Equal(17f, N(cam[1], "at", 1));
        // Zooming out moves TextOnTop to a smaller ui y.
        Assert.True(N(text[1], "ui", 1) < N(text[0], "ui", 1));
        Assert.Equal(6f, N(cam[2], "at", 1));
        Assert.Equal(50f, N(cam[2], "tilt"));
        Assert.True(N(cam[3], "at") < -1);
        Assert.Equal(N(cam[3], "at"), N(cam[4], "at"));
        Assert.True(N(cam[5], "at", 2) > -7 && N(cam[5], "at", 2) < 5);
        // Skip(4) drops "inspect", "Main", "Camera" and "at", leaving x, y, z, "tilt" and its
        // value, the view that [5] restores.
        Assert.Equal("0.00 12.00 -7.00 tilt 60.00", string.Join(" ", cam[6].Split(' ').Skip(4).Take(5)));
        Assert.True(N(cam[7], "at", 1) < 12);
        // On the wide 1920x800 screen, scrolling -4 with left shift held raises the camera by 1.2,
        // checked to two decimal places.
        Assert.Equal(1.2f, N(cam[8], "at", 1) - N(cam[7], "at", 1), 2);
    }

    [Fact]
    public void Camera_SmallMapLimits_NoEdgeScroll_ZoomBounds()
    {
        string o = Run("wait 1;click Level3;wait 3;hold [-] 1.5;inspect Main Camera;hold [+] 3;inspect Main Camera;key [5];" +
            "hold [4] 2.5;inspect Main Camera;key [5];mouse 0 500;wait 1;inspect Main Camera", Unlocked + "3\n");
        var cam = Inspected(o, "Main Camera");
        // Level 3's small map caps zoom-out near 18 and zoom-in near 1, and stops x near -9. The
        // mouse at the left edge does not move the camera at all.
        Assert.InRange(N(cam[0], "at", 1), 18f, 18.3f);
        Assert.InRange(N(cam[1], "at", 1), 0.8f, 1f);
        Assert.InRange(N(cam[2], "at"), -9.2f, -9f);
        Assert.Equal(0f, N(cam[3], "at"));
    }

    [Fact]
    public void Job23_Kittens()
    {
        // 180 inspections 0.5 s apart cover 90 s.
        string o = Run("wait 1;click Level1;wait 2" + string.Concat(Enumerable.Repeat(";wait 0.5;inspect Kitten1", 180)));
        // Ten windows of the sound clip; every sound time reported must fall inside one of them,
        // allowing 0.02 past its end.
        float[] starts = { 0, 2, 3.88f, 4.4f, 5.6f, 6.6f, 8.2f, 9, 10, 11 }, ends = { 1.6f, 3.05f, 4.4f, 5.1f, 6.6f, 7.6f, 9, 10, 11, 11.6f };
        var clips = new HashSet<string>();
        string last = null;
        float lastTime = 0;
        int sounds = 0;
        foreach (var line in Inspected(o, "Kitten1"))
        {
            var w = line.Split(' ');
            int c = Array.IndexOf(w, "clip");
            if (c > 0)
            {
                string clip = w[c + 1];
                float time = N(line, "clip", 1);
                // The same clip seen again with a smaller time means it restarted right after
                // itself, which the test rejects.
                Assert.False(clip == last && time < lastTime, "repeated " + clip);
                clips.Add(clip);
                last = clip;
                lastTime = time;
            }
            float sound = N(line, "sound");
            if (float.IsNaN(sound)) continue;
            sounds++;
            Assert.Contains(Enumerable.Range(0, 10), i => sound >= starts[i] && sound <= ends[i] + 0.02f);
        }
        // Ordinal sorting puts the upper-case names in character-code order, so the set must be
        // exactly these four clips.
        Assert.Equal(new[] { "Idle", "IdleSit", "Ithcing", "Meow" }, clips.OrderBy(c => c, StringComparer.Ordinal));
        Assert.True(sounds > 0);
    }

    // Kittens built in this process: with three alive a kitten meows less often than a lone one.
    [Fact]
    public void Kittens_MeowLessWhenMore()
    {
        Assert.True(MeowShare(3) < MeowShare(1) * 0.6f);
    }

    static bool emptyScene;

    // Meows per kitten over 2000 s with the given number of kittens alive.
    static float MeowShare(int count)
    {
        // The scene can be added only on the first call; later calls just reload it.
        if (!emptyScene) Engine.AddScene("JobsF kittens", () => { }, false);
        emptyScene = true;
        UnityEngine.SceneManagement.SceneManager.LoadScene("JobsF kittens");
        Engine.RunFrame(0.01f);
        // The private static AudioStartPoints is cleared through reflection, so state from an
        // earlier call does not carry over.
        typeof(KittenController).GetField("AudioStartPoints", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Main.TimeLeft = 1000;
        Mainmenu.On = false;
        // A fixed seed makes the two calls comparable.
        UnityEngine.Random.InitState(7);
        var anims = new List<Animation>();
        Engine.Build(() => {
            for (int i = 0; i < count; i++)
            {
                var k = new GameObject("Kitten" + i) { tag = "Protected" };
                var a = k.AddComponent<Animation>();
                foreach (var clip in new[] { "Idle", "Ithcing", "Meow", "IdleSit" }) a.AddClip(clip, 2, false);
                k.AddComponent<AudioSource>().clip = new AudioClip("Meows", 12);
                k.AddComponent<KittenController>();
                anims.Add(a);
            }
        });
        int meows = 0;
        var was = new bool[count];
        float step = Time.fixedDeltaTime;
        // fixedDeltaTime is saved and restored around the loop; 8000 frames of 0.25 s make the
        // 2000 s.
        Time.fixedDeltaTime = 0.25f;
        for (int f = 0; f < 8000; f++)
        {
            Engine.RunFrame(0.25f);
            for (int i = 0; i < count; i++)
            {
                bool meow = anims[i].IsPlaying("Meow");
                // Only rising edges are counted, so a Meow lasting several frames counts once.
                if (meow && !was[i]) meows++;
                was[i] = meow;
            }
        }
        Time.fixedDeltaTime = step;
        foreach (var a in anims) UnityEngine.Object.Destroy(a.gameObject);
        // One more frame lets the destroyed kittens actually go before the next call builds its
        // own.
        Engine.RunFrame(0.01f);
        return meows / (float)count;
    }

    [Fact]
    public void Job24_StoryScene()
    {
        string o = Run("wait 1;click Level1;wait 2;click DialogXButton;click PlayButton;load Story;wait 6.5;inspect Kitten;wait 3.7;inspect Kitten;" +
            "wait 5.17;inspect Kitten;wait 5.13;inspect Kitten;inspect Main Camera;inspect Storyscene/Banner;wait 2.7;inspect Storyscene/Banner;" +
            "wait 0.5;find Storyscene");
        var kitten = Inspected(o, "Kitten");
        Assert.StartsWith("inspect Kitten at 0.00 0.00 -3.00 ", kitten[0]);
        Assert.True(!float.IsNaN(N(kitten[1], "sound")) || !float.IsNaN(N(kitten[2], "sound")));
        // By the fourth look the kitten has moved from (0, 0, -3) to (-4, 1, 1) and is playing
        // Jump.
        Assert.StartsWith("inspect Kitten at -4.00 1.00 1.00 ", kitten[3]);
        Assert.Contains("clip Jump", kitten[3]);
        var cam = Inspected(o, "Main Camera");
        Assert.StartsWith("inspect Main Camera at 0.00 8.46 -6.00 ", cam[0]);
        Assert.Equal(0.75f, N(cam[0], "volume"));
        var banner = Inspected(o, "Storyscene/Banner");
        Assert.Equal(1f, N(banner[0], "alpha"));
        // The banner is fully opaque at first, then partly faded 2.7 s later.
        Assert.InRange(N(banner[1], "alpha"), 0.07f, 0.9f);
        // Half a second later the Storyscene object must be gone.
        Assert.DoesNotContain("found Storyscene", o);
    }

    [Fact]
    public void Job25_SceneFading()
    {
        // With a load time of 1 s, pressing escape goes through LoadingScreen, and the fade is
        // mid-way at that point.
        string o = Run("wait 1;click Level1;wait 0.5;click Level2;inspect Fade;show;wait 1;show;inspect Fade;wait 1.5;inspect Fade;" +
            "loadtime 1;key escape;wait 0.5;inspect Fade;wait 1;show", Unlocked + "2\n");
        var shows = o.Split("--- show");
        var fade = Inspected(o, "Fade");
        Assert.Contains("scene: Level2", shows[1]);
        Assert.InRange(N(fade[0], "colour", 3), 0.3f, 0.7f);
        Assert.Contains("scene: Level1", shows[2]);
        Assert.InRange(N(fade[1], "colour", 3), 0.05f, 0.95f);
        Assert.Contains(" off ", fade[2]);
        Assert.InRange(N(fade[3], "colour", 3), 0.3f, 0.7f);
        Assert.Contains("scene: LoadingScreen", shows[3]);
    }

    [Fact]
    public void Job26_SmallParts()
    {
        // A fresh temporary folder per run keeps screenshots from other runs out of the count.
        string dir = Path.Combine(Path.GetTempPath(), "jobsf-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string o = Run("wait 1;click Level1;wait 2;click DialogYesButton;wait 0.05;inspect Arrow1;wait 0.1;inspect Arrow1;wait 0.3;inspect Arrow1;" +
            "key i;wait 4;load Parts;slider Red Slider 0.25;slider Blue Slider 0.5;inspect Colour Box;click Colour Box;inspect Colour Box;" +
            "click Press Key;wait 0.1;inspect Press Key;wait 0.5;inspect Press Key", null, dir);
        var arrow = Inspected(o, "Arrow1");
        Assert.True(N(arrow[0], "alpha") < N(arrow[1], "alpha") && N(arrow[2], "alpha") == 1);
        Assert.True(N(arrow[1], "ui") < N(arrow[0], "ui") && N(arrow[2], "ui") > N(arrow[1], "ui"));
        // The names are zero-padded numbers, so sorting puts "0045 shot.png" last among the 46
        // files.
        var shots = Directory.GetFiles(Path.Combine(dir, "ScreenshotFolder")).Select(Path.GetFileName).OrderBy(f => f).ToArray();
        Assert.Equal(46, shots.Length);
        Assert.Equal("0045 shot.png", shots[45]);
        var box = Inspected(o, "Colour Box");
        // The sliders set red to 0.25 and blue to 0.5. Clicking the box changes its colour but
        // keeps alpha at 1.
        Assert.EndsWith("colour 0.25 1.00 0.50 1.00", box[0].Trim());
        Assert.NotEqual(box[0], box[1]);
        Assert.EndsWith("1.00", box[1].Trim());
        var key = Inspected(o, "Press Key");
        // Press Key's z is above 0.2 shortly after the click and back at 0 or lower half a second
        // later.
        Assert.True(N(key[0], "at", 2) > 0.2f);
        Assert.True(N(key[1], "at", 2) <= 0);
        Directory.Delete(dir, true);
    }

    // Level 23 built in this process: only the first enemy to reach the fountain gets the success text.
    [Fact]
    public void EnemyInTarget_FirstEnemyOnly()
    {
        InProcess.Load(23);
        InProcess.Attack();
        InProcess.Frames(0.5f);
        var fountain = GameObject.Find("Fountain").transform.position;
        GameObject.Find("Goblin1").transform.position = new Vector3(fountain.x, 0, fountain.z);
        InProcess.Frames(0.1f);
        // Moving Goblin1 onto the fountain sets EnemyHasTouchedTarget within 0.1 s.
        Assert.True(EnemyInTarget.EnemyHasTouchedTarget);
        Assert.Equal("Success!", GameObject.Find("WaitTextFountain").GetComponent<UnityEngine.UI.Text>().text);
        GameObject.Find("Goblin1").transform.position = new Vector3(-100, 0, 0);
        // Goblin1 is moved away before Goblin5 arrives. Exactly one WaitText may still read
        // "Success!", so the second arrival adds no new success text.
        GameObject.Find("Goblin5").transform.position = new Vector3(fountain.x, 0, fountain.z);
        InProcess.Frames(0.1f);
        Assert.Single(GameObject.FindGameObjectsWithTag("WaitText"), t => t.GetComponent<UnityEngine.UI.Text>().text == "Success!");
    }
}
