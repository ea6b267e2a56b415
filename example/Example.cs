// The host's part, done here in place of the engine: builds the level (scene 0) and the end screen
// (scene 1) on the stand-in of stubs/, then plays one frame for each line of keys on standard input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Example
{
    /// <summary>
    /// Ground objects get this layer, and PlayerScript's groundLayer gets the mask 1 &lt;&lt; 6 =
    /// 64, which Physics2D.BoxCast tests against each collider's layer bit.
    /// </summary>
    const int GroundLayer = 6;

    public static void Main()
    {
        // Register has to come first, because LoadScene calls the builder stored in the scenes
        // dictionary, and an index with nothing registered throws.
        Register();
        SceneManager.LoadScene(0);
        Run(Console.In);
    }

    public static void Register()
    {
        SceneManager.scenes[0] = BuildLevel;
        SceneManager.scenes[1] = BuildEndScreen;
    }

    // One line a frame: the keys held, or PlayAgain / Close to click that end screen button.
    public static void Run(TextReader input)
    {
        string line;
        for (int frame = 1; (line = input.ReadLine()) != null; frame++)
        {
            // A click runs before that line's frame is played. Where the scene has no such button,
            // ?. skips the call, and the word is still played as a frame holding KeyCode.None.
            if (line == "PlayAgain")
            {
                Object.FindObjectOfType<PlayAgain>()?.Reset();
            }
            if (line == "Close")
            {
                Object.FindObjectOfType<Close>()?.CloseGame();
            }
            // Quitting breaks out before the frame is played, so any lines after Close stay unread
            // on the input.
            if (Application.quitRequested)
            {
                break;
            }
            // A blank line gives an empty array, so the frame is played with nothing held. A key
            // counts as pressed only on a line whose previous line lacked it, because GetKeyDown
            // compares with the last frame.
            Engine.Step(line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(Key).ToArray());
            Console.WriteLine($"{frame} scene {SceneManager.current} player {Describe("Player")} mini {Describe("Mini")}");
        }
        // This runs once input ends or a quit is requested, and lists the active objects left in
        // whichever scene is loaded.
        foreach (var gameObject in Engine.scene.Where(o => o.activeSelf))
        {
            Console.WriteLine($"{gameObject.name} {gameObject.transform.position}");
        }
    }

    /// <summary>
    /// For example, "Right" fails as a KeyCode, and then "RightArrow" parses. A word that fits
    /// neither gives KeyCode.None, and matching is case-sensitive.
    /// </summary>
    static KeyCode Key(string word) => Enum.TryParse(word, out KeyCode key) || Enum.TryParse(word + "Arrow", out key) ? key : KeyCode.None;

    static string Describe(string tag)
    {
        var gameObject = GameObject.FindWithTag(tag);
        // Gives "none" when no active object in the scene has the tag.
        if (gameObject == null)
        {
            return "none";
        }
        var player = gameObject.GetComponent<PlayerScript>();
        // Only the player has a PlayerScript, so only its description adds the carrying state.
        return $"{gameObject.transform.position} v {gameObject.GetComponent<Rigidbody2D>().velocity}" + (player == null ? "" : $" carrying {player.miniState}");
    }

    // Ground from -10 to 44 and 47 to 60, the gap above a death plane, and the way to the level end.
    static void BuildLevel()
    {
        Place("Ground", 17, -1, 54, 2, false).layer = GroundLayer;
        Place("Ground", 53.5f, -1, 13, 2, false).layer = GroundLayer;
        // The plane spans x -15 to 65, with its top at -4.5. It is solid and has no body, so a
        // falling body stops on it and is sent OnCollisionEnter2D naming it.
        Place("DeathPlane", 25, -5, 80, 1, false).tag = "DeathPlane";

        // Because it is built outside the scene, physics and FindWithTag skip the prefab.
        // Instantiate copies its tag, its box and its MiniScript.
        var prefab = new GameObject("Mini", false) { tag = "Mini" };
        prefab.AddComponent<Rigidbody2D>();
        AddBox(prefab, 0.5f, 0.5f, false);
        prefab.AddComponent<MiniScript>();

        // The 1 by 1 box centred at y 0.5 rests on the ground's top at 0.
        var player = Place("Player", 0, 0.5f, 1, 1, false);
        player.tag = "Player";
        player.transform.localScale = new Vector3(2, 2);
        player.AddComponent<Rigidbody2D>();
        // Place added the solid box first, and Physics moves a body by its first non-trigger
        // collider. So this 3 by 1 trigger only widens what the player overlaps, and the scale of
        // 2 grows neither box.
        AddBox(player, 3, 1, true);
        player.AddComponent<PickupScript>().player = player;
        var playerScript = player.AddComponent<PlayerScript>();
        playerScript.anim = player.AddComponent<Animator>();
        playerScript.miniObject = prefab;
        // Each name has to match a private instance field exactly, or GetField gives null and
        // SetValue throws.
        Set(playerScript, "speed", 5f);
        Set(playerScript, "JumpForce", 8f);
        Set(playerScript, "groundLayer", (LayerMask)(1 << GroundLayer));
        // The only companion in the scene starts at x 3, resting on the ground at its half height
        // of 0.25.
        Object.Instantiate(prefab, new Vector3(3, 0.25f), Quaternion.identity);

        var zone = Place("ShoutZone", 8, 1.5f, 2, 3, true);
        Set(zone.AddComponent<MiniShoutScript>(), "anim", zone.AddComponent<Animator>());
        Place("CheckPoint", 12, 1, 1, 2, true).AddComponent<CheckPointCode>();
        Place("PlayerDestroyButton", 15, 0.25f, 1, 0.5f, true).AddComponent<PlayerDestroyButton>().relatedDoor = Door(17, true);
        Place("PlayerButton", 20, 0.25f, 1, 0.5f, true).AddComponent<PlayerButton>().relatedDoor = Door(20, false);
        Place("ButtonCode", 25, 0.25f, 1, 0.5f, true).AddComponent<ButtonCode>().relatedDoor = Door(28, true);
        Place("EnableDoorCode", 31, 0.25f, 1, 0.5f, true).AddComponent<EnableDoorCode>().relatedDoor = Door(31, false);
        Place("Spikes", 36, 0.25f, 2, 0.5f, true).AddComponent<SpikeCode>();
        // LevelEnd is solid, so it stops the player instead of being overlapped as a trigger.
        Place("LevelEnd", 55, 2, 1, 4, false).AddComponent<SwitchToEnd>();
    }

    // The end screen's two buttons.
    static void BuildEndScreen()
    {
        new GameObject("PlayAgain").AddComponent<PlayAgain>();
        new GameObject("Close").AddComponent<Close>();
    }

    static GameObject Place(string name, float x, float y, float width, float height, bool trigger)
    {
        var gameObject = new GameObject(name);
        gameObject.transform.position = new Vector3(x, y);
        AddBox(gameObject, width, height, trigger);
        return gameObject;
    }

    static void AddBox(GameObject gameObject, float width, float height, bool trigger)
    {
        var box = gameObject.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
    }

    // A door across the way, or a hidden one above it.
    static GameObject Door(float x, bool active)
    {
        // An active door at y 2 spans 0 to 4 across the path, and a hidden one at 6.5 spans 4.5 to
        // 8.5.
        var door = Place("Door", x, active ? 2 : 6.5f, 1, 4, false);
        door.AddComponent<DoorCode>();
        // While inactive, the door stays in Engine.scene, but Colliders, FindWithTag and Update
        // skip it until SetActive(true).
        door.SetActive(active);
        return door;
    }

    // Sets a private [SerializeField] field as the inspector would.
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
