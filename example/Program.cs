// The start, in the host's part: it builds the scene in code, then plays typed lines (README).
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The loop plays the fixed line "1" first, so one frame runs and the starting state prints
    /// before any input is read; it ends when Console.ReadLine returns null at the end of input.
    /// </summary>
    public static void Main()
    {
        BuildScene();
        for (string line = "1"; line != null; line = Console.ReadLine())
        {
            Play(line);
            Console.Write(State());
        }
    }

    /// <summary>
    /// Clears the engine first, so calling this again, as each test does, rebuilds the whole scene
    /// from empty; the duck, wave, particle and player slot objects are made inactive by Prefab and
    /// serve only as originals to clone.
    /// </summary>
    public static void BuildScene()
    {
        Engine.Clear();
        PlayerController duck = Prefab("Duck", typeof(Rigidbody), typeof(Collider), typeof(Renderer), typeof(PlayerController)).GetComponent<PlayerController>();
        duck.moveAmount = 10;
        duck.gravityAmount = 10;
        duck.jumpAmount = 400;
        duck.playerMaterials = new PLayerMaterials { idleMaterial = Asset<Material>("idleMaterial"), inBetweenMaterial = Asset<Material>("inBetweenMaterial"), speedMaterial = Asset<Material>("speedMaterial") };
        duck.splashParticles = Particles("splashParticles");
        duck.bubbleBoostParticles = Particles("bubbleBoostParticles");
        duck.bubbleBoostBurstParticles = Particles("bubbleBoostBurstParticles");

        GameObject wave = Prefab("Wave", typeof(WaveController));
        Box(wave, Vector3.zero, new Vector3(2, 12, 10));
        // The wave's speed field is private, so it is set through reflection; the name must match
        // the field in WaveController, or GetField returns null and SetValue throws.
        typeof(WaveController).GetField("speed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(wave.GetComponent<WaveController>(), 4f);
        // Water spans y from -10 to 0 and the floor trigger spans -12 to -10, so the floor lies
        // just under the water.
        Box(new GameObject("Water", typeof(WaterController)), new Vector3(0, -5), new Vector3(40, 10, 10));
        Box(new GameObject("Floor", typeof(FloorController)), new Vector3(0, -11), new Vector3(400, 2, 10));

        AudioManager audio = new GameObject("AudioManager", typeof(AudioSource)).AddComponent<AudioManager>();
        audio.duckRocketJump = Asset<AudioClip>("duckRocketJump");
        audio.duckSplash = Asset<AudioClip>("duckSplash");
        // Four sprites, named counterSprites0 to counterSprites3; their count is what
        // GameManager.GetSkinIndex wraps player indexes by.
        new GameObject("LifesManager").AddComponent<LifesManager>().counterSprites = Enumerable.Range(0, 4).Select(i => Asset<Sprite>("counterSprites" + i)).ToArray();

        UIManager ui = new GameObject("UIManager").AddComponent<UIManager>();
        ui.playerSlot = Prefab("PlayerSlot", typeof(RectTransform), typeof(Image), typeof(Text));
        ui.playerSlot.GetComponent<RectTransform>().anchorMax = new Vector2(0.2f, 1);
        ui.mainPanel = new GameObject("MainPanel");
        ui.readyPanel = new GameObject("ReadyPanel");
        ui.resultsPanel = new GameObject("ResultsPanel");
        ui.resultsPanelImage = new GameObject("ResultsImage").AddComponent<Image>();
        ui.playerSlotContainer = new GameObject("PlayerSlotContainer");
        ui.timeText = new GameObject("TimeText").AddComponent<Text>();
        ui.resultsText = new GameObject("ResultsText").AddComponent<Text>();

        GameManager game = new GameObject("GameManager").AddComponent<GameManager>();
        game.duckPrefab = duck;
        // Four spawn points at x -6, -2, 2 and 6, at height 1, one per join order; StartRound
        // indexes them by player, so maxPlayers must stay at or below this count.
        game.spawnPoints = new[] { -6, -2, 2, 6 }.Select(x => Point(x, 1)).ToArray();
        game.wavePrefab = wave;
        game.waveSpawnPoints = new[] { Point(-20, 0), Point(20, 0) };
        game.deadDuckMaterial = Asset<Material>("deadDuckMaterial");
    }

    private static T Asset<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    /// <summary>
    /// The object is made inactive before its components are added, so none of them gets Awake
    /// here, and Engine.All, Start and Update pass it by until a clone is made.
    /// </summary>
    private static GameObject Prefab(string name, params Type[] components)
    {
        GameObject prefab = new GameObject(name);
        prefab.SetActive(false);
        foreach (Type type in components) prefab.AddComponent(type);
        return prefab;
    }

    private static ParticleSystem Particles(string name) => Prefab(name, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

    /// <summary>
    /// Every box is a trigger collider centred on position; size is the full extent, so a width of
    /// 40 reaches 20 to each side.
    /// </summary>
    private static void Box(GameObject trigger, Vector3 position, Vector3 size)
    {
        trigger.transform.position = position;
        Collider collider = trigger.AddComponent<Collider>();
        collider.size = size;
        collider.isTrigger = true;
    }

    private static Transform Point(float x, float y)
    {
        Transform point = new GameObject("SpawnPoint").transform;
        point.position = new Vector3(x, y);
        return point;
    }

    /// <summary>
    /// The first word is the number of 0.02 s frames to step, or 0 if it is not a number; each
    /// later word is either name=value, which sets an axis, or a button name to press. For "2
    /// Horizontal1=1 Dive1", Horizontal1 is set to 1, Dive1 is pressed and two frames run. Axes
    /// keep their values across lines, while presses are cleared at the end of the first stepped
    /// frame, so a press on a line with 0 frames carries over to the next frame that runs.
    /// </summary>
    public static void Play(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int.TryParse(words.FirstOrDefault(), out int frames);
        foreach (string[] word in words.Skip(1).Select(w => w.Split('=')))
        {
            // Parsing uses the invariant culture, so 0.5 reads the same under any locale; a word
            // like Vertical1=x fails the parse and presses Vertical1 as a button.
            if (word.Length == 2 && float.TryParse(word[1], CultureInfo.InvariantCulture, out float value))
                Input.SetAxis(word[0], value);
            else
                Input.PressButton(word[0]);
        }
        for (int i = 0; i < frames; i++) Engine.Step(0.02f);
    }

    /// <summary>
    /// Builds the text that Main prints and the tests match: a header with the UI state, the first
    /// active panel and the clock, then one line per player slot, the results, each active duck,
    /// and each active wave or particle object.
    /// </summary>
    public static string State()
    {
        UIManager ui = UIManager.instance;
        // During a round no panel is active, so the name prints as empty, giving "panel , time".
        GameObject panel = new[] { ui.mainPanel, ui.readyPanel, ui.resultsPanel }.FirstOrDefault(p => p.activeSelf);
        StringBuilder state = new StringBuilder($"{UIManager.currentState}, panel {panel?.name}, time {ui.timeText.text}\n");
        foreach (Transform slot in ui.playerSlotContainer.transform.children)
            state.AppendLine($"slot: {slot.GetComponent<Text>().text} {slot.GetComponent<Image>().sprite?.name}");
        // Newlines in the results text are replaced so that it stays on one line.
        state.AppendLine($"results: {ui.resultsText.text.Replace('\n', ' ')} {ui.resultsPanelImage.sprite?.name}");
        foreach (PlayerController pc in Engine.All<PlayerController>())
            state.AppendLine($"duck {pc.playerJoypadNumber}: {pc.state}, lives {pc.numberOfLifesLeft}, at {pc.transform.position}, velocity {pc.GetComponent<Rigidbody>().velocity}, in water {pc.isInWater}, {pc.GetComponent<Renderer>().material?.name}");
        foreach (Transform t in Engine.All<Transform>().Where(t => t.GetComponent<WaveController>() != null || t.GetComponent<ParticleSystem>() != null))
            state.AppendLine($"{t.gameObject.name} at {t.position}");
        return state.ToString();
    }
}
