// The start: an example host, not part of the game. It plays the engine's host part: it builds each
// scene in code (the scenes themselves are not written), starts at Intro as a development build,
// runs frames and feeds the input it reads from standard input, one command a line:
//   press NAME          button or key down for one frame
//   hold NAME [VALUE]   button or axis held (1 when no value is given)
//   release NAME        let go of a held button or axis
//   wait SECONDS        run frames for that long
using System;
using System.Globalization;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main()
    {
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Debug.isDebugBuild = true;
        Demo.AddScenes();
        SceneManager.LoadScene(0);
        for (string line; !Application.isQuitting && (line = Console.ReadLine()) != null;)
            Demo.Command(line);
    }
}

public static class Demo
{
    /// <summary>Build index 0 is the menu; every level the code loads gets the same demo level.</summary>
    public static void AddScenes()
    {
        SceneManager.AddScene("Intro", BuildIntro);
        foreach (var level in new[] { "Casa", "Tutorial", "Level3" })
            SceneManager.AddScene(level, BuildLevel);
    }

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        float Number(int i, float otherwise) => words.Length > i ? float.Parse(words[i], CultureInfo.InvariantCulture) : otherwise;
        switch (words[0])
        {
            case "press": Input.Press(words[1]); break;
            case "hold": Input.Hold(words[1], Number(2, 1f)); break;
            case "release": Input.Release(words[1]); break;
            case "wait": Engine.Run(Number(1, 0f)); break;
            default: Console.Error.WriteLine("Unknown command: " + line); break;
        }
    }

    /// <summary>A root object starts inactive, so that its fields are set before Awake runs.</summary>
    static GameObject Make(string name, Transform parent = null, float x = 0f, float y = 1f, float z = 0f)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        go.transform.SetParent(parent);
        if (parent == null) go.SetActive(false);
        return go;
    }

    static void Box(GameObject go, float size, bool trigger = false, float height = 2f)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(size, height, size);
        box.isTrigger = trigger;
    }

    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    static GameObject Camera()
    {
        var camera = Make("Main Camera", y: 10f);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().cullingMask = 32;
        return camera;
    }

    static void BuildIntro()
    {
        var menu = Make("Menu");
        menu.AddComponent<StartMenu>();
        Camera().SetActive(true);
        menu.SetActive(true);
    }

    static SoundObject Emitter(Transform room, string name, float x, float z, bool trigger, string scanNarration)
    {
        var go = Make(name, room, x, 1f, z);
        go.layer = LayerMask.NameToLayer("Objects");
        Box(go, 2f, trigger);
        var emitter = go.AddComponent<SoundObject>();
        string id = name.ToLower();
        emitter._event = "event:/objects/" + id;
        emitter._nameEvent = "event:/names/" + id;
        emitter._narrativeEvent = "event:/narrative/" + id;
        emitter._interactionParam = "interacting";
        emitter._interactionTime = 1f;
        var scan = Make(name + " scan", go.transform, x, 1f, z).AddComponent<ScanHelper>();
        scan._narration = scanNarration;
        scan._sfx = "event:/sfx/scan/" + id;
        return emitter;
    }

    /// <summary>
    /// A bedroom: the desk straight ahead (the first goal, a trigger that needs interaction), the
    /// door ahead on the right (the second goal), a wardrobe on the left that the player bumps into.
    /// </summary>
    static void BuildLevel()
    {
        var controller = Make("GameController");
        controller.tag = "GameController";
        controller.AddComponent<GameManager>();

        var player = Make("Player");
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        Box(player, 1f);
        var controls = player.AddComponent<PlayerController>();
        Set(controls, "_pulseEvent", "event:/sfx/pulse");
        Set(controls, "_feetEvent", "event:/sfx/feet");
        Set(controls, "_introEvent", "event:/cutscenes/intro");
        Set(controls, "_breathingEvent", "event:/sfx/breathing");

        var roomObject = Make("Bedroom");
        var room = roomObject.AddComponent<Room>();
        room._event = "event:/bg/bedroom";
        room._conditionalParameter = "solved";
        room._roomID = 1;
        room._repetitionTime = 20f;
        room._narrativeLoop = "event:/narrative/bedroom";
        room._objectiveHint = "event:/hints/bedroom";

        var floor = Make("Floor", roomObject.transform, y: -0.2f);
        Box(floor, 20f, height: 0.5f);
        floor.AddComponent<FloorProperty>()._value = 2;

        var wardrobe = Emitter(roomObject.transform, "Wardrobe", -3f, 0f, false, "event:/scan/wardrobe");
        wardrobe._bumpEvent = "event:/sfx/bump";
        var door = Emitter(roomObject.transform, "Door", 6f, 8f, true, "event:/scan/door");
        door._needInteraction = false;
        var desk = Emitter(roomObject.transform, "Desk", 0f, 4f, true, "");
        desk._hint = "event:/hints/desk";
        desk._conditionalParameter = "done";
        desk._prerequisites.Add(new EventPrerequisite { _type = EventPrerequisite.conditionType.EVENT_NOT_HAPPENED, _object = desk.gameObject });
        desk._params.Add(new EventParameter { _name = "times", _type = EventParameter.calculationType.INCREMENT_LOOP, _min = 1f, _max = 3f });
        desk._params.Add(new EventParameter { _name = "distance", _type = EventParameter.calculationType.DISTANCE, _max = 10f });
        desk._effects.Add(new EventEffect { _type = EventEffect.effectType.INCREMENT_PATH, _object = player });
        desk._effects.Add(new EventEffect { _type = EventEffect.effectType.EMITTER_NO_NEED_INTERACTION, _object = wardrobe.gameObject });

        room._goals.Add(desk.gameObject);
        room._goals.Add(door.gameObject);
        room._prerequisites.Add(new EventPrerequisite { _type = EventPrerequisite.conditionType.EVENT_HAPPENED, _object = desk.gameObject });

        var fps = Make("FPS");
        fps.AddComponent<FPSDisplay>();
        var spectrum = Make("Spectrum");
        spectrum.AddComponent<LineRenderer>();
        spectrum.AddComponent<AudioSpectrumDisplay>();

        foreach (var root in new[] { Camera(), controller, player, roomObject, fps, spectrum })
            root.SetActive(true);
    }
}
