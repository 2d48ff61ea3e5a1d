// The start: does the host's part on the Unity stand-in. It builds the objects that the scene would
// hold, enters the items and recipes through the ItemsDB inspector, then walks the player through
// the rooms named on the command line and prints the doors and orbs after each move.
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Elements;
using UnityEditor;
using UnityEngine;

public class Game
{
    /// <summary>
    /// Each name must match a Door field of RoomGenerator, since Set and DoorOf look fields up by
    /// this string; a name with no such field makes Set throw a NullReferenceException.
    /// </summary>
    public static readonly string[] doors = { "previousRoomDoor", "nextRoomDoor", "centerRoomDoor", "endOfCorridoor" };
    /// <summary>
    /// Indexed by room number, so room 1 gets Air, 2 Fire, 3 Water and 4 Earth; slot 0 belongs to
    /// no room and EnterData skips it.
    /// </summary>
    public static readonly ItemIndex[] elements = { ItemIndex.EmptyItem, ItemIndex.Air, ItemIndex.Fire, ItemIndex.Water, ItemIndex.Earth };
    public static readonly ItemIndex[][] recipes =
    {
        new[] { ItemIndex.Fire, ItemIndex.Water, ItemIndex.Steam },
        new[] { ItemIndex.Water, ItemIndex.Earth, ItemIndex.Mud },
        new[] { ItemIndex.Earth, ItemIndex.Fire, ItemIndex.Lava },
    };

    public readonly GameManager manager;
    public readonly ItemsDB db;
    public readonly GameObject hub, orbPrefab, player;
    /// <summary>
    /// Slots 1 to 4 hold the corridor rooms and slot 0 stays null; room 5 is the hub, which Room
    /// handles apart, so rooms[5] would throw.
    /// </summary>
    public readonly RoomGenerator[] rooms = new RoomGenerator[5];
    /// <summary>
    /// The player starts in the hub, so the first Move sends OnTriggerExit to the hub.
    /// </summary>
    public int at = 5;

    /// <summary>
    /// Builds the scene: each component gets its Awake when added, then the fields a scene gives it.
    /// </summary>
    public Game()
    {
        var managerObject = new GameObject("GameManager");
        // ItemsDB is added first, and AddComponent wakes each component at once, so its Awake runs
        // before GameManager's.
        db = managerObject.AddComponent<ItemsDB>();
        manager = managerObject.AddComponent<GameManager>();

        hub = new GameObject("Hub");
        hub.AddComponent<Collider>();
        hub.AddComponent<Collider>();
        // The cast is needed: FieldInfo.SetValue does not narrow a boxed int to short and throws
        // ArgumentException, so every roomNumber is passed as a short.
        Set(hub.AddComponent<CenterRoom>(), "roomNumber", (short)5);

        orbPrefab = new GameObject("Orb");
        orbPrefab.AddComponent<Collider>();
        orbPrefab.AddComponent<Rigidbody>();
        var particles = orbPrefab.AddComponent<ParticleSystem>();
        var body = orbPrefab.AddComponent<Renderer>();
        body.material = new Material { name = "Plain material" };
        var emblem = new GameObject("Emblem").AddComponent<SpriteRenderer>();
        emblem.sprite = new Sprite { name = "Blank emblem" };
        emblem.transform.SetParent(orbPrefab.transform);
        var orb = orbPrefab.AddComponent<OrbController>();
        Set(orb, "highlither", particles);
        Set(orb, "emblemRenderer", emblem);
        Set(orb, "orbRenderer", body);
        // GameManager's Awake has already run, so these two fields are in place only for calls
        // from the first Host.Frame on.
        manager.centerRoom = hub;
        manager.orbPrefab = orbPrefab;

        for (short number = 1; number <= 4; number++)
        {
            var room = new GameObject("Room " + number);
            room.transform.position = new Vector3(10 * number, number, 0);
            room.AddComponent<Collider>();
            rooms[number] = room.AddComponent<RoomGenerator>();
            for (int i = 0; i < doors.Length; i++)
            {
                var door = new GameObject(doors[i]);
                door.transform.SetParent(room.transform);
                // Doors are spread from x = -1.5 to 1.5, one unit up: room 2 sits at (20, 2, 0),
                // so its nextRoomDoor is at (19.5, 3, 0) and Report prints 3.00 while it has not
                // moved.
                door.transform.localPosition = new Vector3(i - 1.5f, 1, 0);
                Set(rooms[number], doors[i], new Door { door = door.transform });
            }
            var spawnPoint = new GameObject("Spawn point");
            spawnPoint.transform.SetParent(room.transform);
            Set(rooms[number], "roomNumber", number);
            Set(rooms[number], "roomOrbType", elements[number]);
            Set(rooms[number], "spawnPoint", spawnPoint.transform);
        }

        new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        player = new GameObject("Player");
        player.AddComponent<Collider>();
    }

    /// <summary>
    /// GetField with NonPublic finds private fields only on the runtime type, not on its base
    /// classes; a wrong name gives a NullReferenceException and a value of another type an
    /// ArgumentException.
    /// </summary>
    public static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static object Get(object target, string field)
    {
        return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
    }

    /// <summary>
    /// Opens or closes the n-th foldout with this label, looking first as a user would; returns the
    /// inspector as it is then drawn.
    /// </summary>
    public static string Fold(Editor editor, string label, bool open, int n = 0)
    {
        // This pass also applies and clears any actions already queued, so picks are queued only
        // after folding.
        var text = Inspector.Pass(editor);
        var shown = text.Split('\n').Select(line => line.Trim()).Where(line => line == "+ " + label || line == "- " + label).ElementAt(n);
        // A drawn "+" means closed and "-" open; wanting it open while it shows "+", or closed
        // while it shows "-", makes both sides equal, so it is clicked and drawn again, otherwise
        // the first drawing is returned.
        if (shown.StartsWith("+") == open)
        {
            Inspector.Click(label, n);
            text = Inspector.Pass(editor);
        }
        return text;
    }

    /// <summary>
    /// Enters each room's element and the recipes through the ItemsDB inspector, and returns the
    /// inspector drawn with its lists open.
    /// </summary>
    public string EnterData()
    {
        var editor = Editor.CreateEditor(db);
        Fold(editor, "Edit Items", true);
        foreach (var element in elements.Skip(1))
        {
            Inspector.Pick("Item Code", element);
            Inspector.Pick("Emblem Sprite", new Sprite { name = element + " emblem" });
            Inspector.Pick("Orb material", new Material { name = element + " material" });
            Inspector.Click("Add");
            Inspector.Pass(editor);
        }
        // Clicks and picks go to the n-th control with a label in drawing order, so Edit Items is
        // closed to keep its fields and Add button out of the recipe passes.
        Fold(editor, "Edit Items", false);
        Fold(editor, "Edit Transitions", true);
        foreach (var recipe in recipes)
        {
            Inspector.Pick("Item 1 Code", recipe[0]);
            Inspector.Pick("Item 2 Code", recipe[1]);
            Inspector.Pick("result Code", recipe[2]);
            Inspector.Click("Add");
            Inspector.Pass(editor);
        }
        Fold(editor, "Edit Items", true);
        Fold(editor, "Items:", true);
        return Fold(editor, "Transformations", true);
    }

    public GameObject Room(int number)
    {
        // Only 1 to 5 work: 0 gives a null room and more than 5 is past the array.
        return number == 5 ? hub : rooms[number].gameObject;
    }

    /// <summary>
    /// Runs frames until no door slides.
    /// </summary>
    public static void Settle()
    {
        // The do-while runs at least one frame, so new behaviours get Start even with no coroutine
        // running; it returns only once every coroutine has finished.
        do Host.Frame(); while (Host.Busy);
    }

    /// <summary>
    /// The player leaves the room that it is in and enters this one.
    /// </summary>
    public void Move(int number)
    {
        var collider = player.GetComponent<Collider>();
        // Exit reaches the old room before at changes; moving to the same room sends exit and then
        // enter to it, each to every MonoBehaviour on the room's object.
        Room(at).SendMessage("OnTriggerExit", collider);
        at = number;
        Room(at).SendMessage("OnTriggerEnter", collider);
        Settle();
    }

    public Door DoorOf(int room, string name)
    {
        // Only rooms 1 to 4 have doors; the hub's number is past the array.
        return (Door)Get(rooms[room], name);
    }

    public OrbController OrbAt(int room)
    {
        // An orb on an inactive object is not found, since GetComponentInChildren skips inactive
        // objects, so Report shows no orb.
        return ((Transform)Get(rooms[room], "spawnPoint")).GetComponentInChildren<OrbController>();
    }

    public string Report()
    {
        var text = new StringBuilder();
        for (int number = 1; number <= 4; number++)
        {
            text.Append("Room " + number + ":");
            foreach (var name in doors)
            {
                var door = DoorOf(number, name);
                text.Append($" {name} {(door.isOpen ? "open" : "closed")} {door.door.position.y:0.00};");
            }
            var orb = OrbAt(number);
            text.AppendLine(orb == null ? " no orb" : $" orb {orb.Item}, emblem {orb.GetComponentInChildren<SpriteRenderer>().sprite}, material {orb.GetComponent<Renderer>().material}");
        }
        return text.ToString();
    }

    static void Main(string[] args)
    {
        var game = new Game();
        Console.Write(game.EnterData());
        Settle();
        // With no arguments the player goes to room 1, back to the hub and on to room 2; text that
        // is not a number from 1 to 5 is reported and skipped.
        foreach (var arg in args.Length > 0 ? args : new[] { "1", "5", "2" })
        {
            if (!int.TryParse(arg, out var number) || number < 1 || number > 5)
            {
                Console.WriteLine("No room " + arg + ": skipped.");
                continue;
            }
            game.Move(number);
            Console.WriteLine("Entered room " + number + ":");
            Console.Write(game.Report());
        }
    }
}
