using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityPlayer;

// Each test starts the program as a player would: a fresh player, its own save folder, typed commands.
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Each test gets its own temp folder. DOTBRAIN_DATA points the stub's persistentDataPath at
    /// it.
    /// </summary>
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "dotbrain-test-" + Guid.NewGuid().ToString("N"));
    readonly StringWriter output = new StringWriter();
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("DOTBRAIN_DATA", dataDir);
        // Everything the program prints is captured here for printed() to read.
        Console.SetOut(output);
    }

    /// <summary>
    /// This must match the file name the game saves to.
    /// </summary>
    protected string saveFile { get { return Path.Combine(dataDir, "dotbrain_v25.es"); } }

    protected void start(params string[] commands)
    {
        Scenes.boot();
        run(commands);
    }

    protected void run(params string[] commands)
    {
        foreach (string c in commands) Commands.execute(c);
    }

    // what the program printed since the last call
    protected string printed()
    {
        string text = output.ToString();
        output.GetStringBuilder().Clear();
        return text;
    }

    protected JToken saved(string tag)
    {
        // Throws when the game has not written its save file yet.
        return JObject.Parse(File.ReadAllText(saveFile))[tag];
    }

    protected void save(string tag, JToken value)
    {
        // The new tag is merged into any existing save, so values from earlier save calls are
        // kept.
        JObject data = File.Exists(saveFile) ? JObject.Parse(File.ReadAllText(saveFile)) : new JObject();
        data[tag] = value;
        File.WriteAllText(saveFile, data.ToString());
    }

    // a saved game where these boards are passed and the first-run tips are seen, started anew
    protected void startWithPassed(IEnumerable<string> boards, int spins = 0)
    {
        save("passLevels", new JArray(boards));
        save("spins", spins);
        save("useBanner", false);
        save("teacherStates", JObject.FromObject(new Teacher { MainTutorialDone = true, GamePlayTutorialDone = true, FortuneSwipeDone = true, HeroesBarSwipeDone = true, FirstHeroSwingDone = true }));
        // The values must be written before this start, because the game reads the save when it
        // starts.
        start("wait 8");
    }

    // a saved game past the tutorial (hero 1's board passed), with these values saved too, started anew
    protected void startPastTutorial(int spins = 0, JObject values = null)
    {
        // This first start only provides LevelManager for hero 1's boards. The game is then
        // started again on the edited save.
        start("wait 1");
        if (values != null)
        {
            foreach (JProperty p in values.Properties()) save(p.Name, p.Value);
        }
        startWithPassed(LevelManager.Instance.getHeroGroupById(1).getBoards(), spins);
    }

    public void Dispose()
    {
        // Player state is reset before the folder is deleted, and the console is restored for the
        // next test.
        Player.reset();
        Console.SetOut(console);
        Directory.Delete(dataDir, true);
    }
}
