/*
 * Tests that build a fresh scene from the example through Fresh, drive it by moving between rooms,
 * sending trigger messages and stepping frames on Host, and then check door heights and open
 * states, orb setup and looks, the GameManager singleton and recipe lookups. Each test starts with
 * Fresh, so no test relies on the order tests run in.
 */
using System;
using System.Linq;
using System.Reflection;
using Elements;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The scene's static state (GameManager.instance, playerRoomChanged) is shared by every test.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PlayTests
{
    /// <summary>
    /// A new scene from the example, with the statics that the last scene left cleared.
    /// </summary>
    internal static Game Fresh(bool settle = true)
    {
        // All three statics are reset before the new Game exists, so its GameManager becomes the
        // instance and no handler from an earlier test is still subscribed, such as the one a test
        // adds to playerRoomChanged.
        Host.Clear();
        GameManager.instance = null;
        // The event is a non-public static field, so it can only be nulled through reflection;
        // setting it to null drops every handler at once.
        typeof(GameManager).GetField("playerRoomChanged", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        var game = new Game();
        game.EnterData();
        // Passing settle false lets a test read positions before the scene runs to rest.
        if (settle) Game.Settle();
        return game;
    }

    static bool[] OpenDoors(Game game, int room)
    {
        // Gives one flag per door name in Game.doors order, so the arrays in the assertions are
        // positional.
        return Game.doors.Select(name => game.DoorOf(room, name).isOpen).ToArray();
    }

    [Fact]
    public void TheFirstGameManagerIsKeptAndASecondIsDestroyed()
    {
        var game = Fresh();
        var second = new GameObject("Second");
        second.AddComponent<ItemsDB>();
        // A second manager is added after the first is already the instance.
        second.AddComponent<GameManager>();

        Assert.Same(game.manager, GameManager.instance);
        Assert.Same(game.db.getItemData(ItemIndex.Fire), GameManager.instance.getItemData(ItemIndex.Fire));
        // The duplicate is expected to end inactive and gone from Host.scene while the first
        // manager's data stays reachable.
        Assert.False(second.activeSelf);
        Assert.DoesNotContain(second, Host.scene);
    }

    [Fact]
    public void ARoomStartTakesItsDoorHeightsOpensItsCenterDoorAndListens()
    {
        var game = Fresh(settle: false);
        // Read before settling because the center door moves once the room starts; this starting
        // height becomes yClosed.
        var start = game.DoorOf(2, "nextRoomDoor").door.position.y;
        Game.Settle();

        foreach (var name in Game.doors)
        {
            // Example: a door starting at y = 3 gets yClosed 3 and yOpened 5.
            Assert.Equal(start + 2, game.DoorOf(2, name).yOpened);
            Assert.Equal(start, game.DoorOf(2, name).yClosed);
        }
        Assert.Equal(new[] { false, false, true, false }, OpenDoors(game, 2));
        Assert.Equal(start + 2, game.DoorOf(2, "centerRoomDoor").door.position.y);
        // Room 1 is destroyed before the change to room 3 is raised, and the test still expects
        // room 2's orb and room 1's open center door afterwards.
        Object.Destroy(game.Room(1));
        GameManager.instance.triggerRoomChange(3);
        Assert.NotNull(game.OrbAt(2));
        Assert.True(game.DoorOf(1, "centerRoomDoor").isOpen);
    }

    [Fact]
    public void EnteringARoomMovesTheDoorsAndFillsEverySpawnPoint()
    {
        var game = Fresh();
        game.Move(1);

        Assert.Equal(new[] { false, true, true, true }, OpenDoors(game, 1));
        for (int room = 1; room <= 4; room++)
        {
            foreach (var door in Game.doors.Select(name => game.DoorOf(room, name)))
                Assert.Equal(door.isOpen ? door.yOpened : door.yClosed, door.door.position.y);
            Assert.Equal(room == 1, game.DoorOf(room, "centerRoomDoor").isOpen);
            var orb = game.OrbAt(room);
            // Each room r expects an orb carrying Game.elements[r], with that item's emblem sprite
            // and material.
            var item = game.db.getItemData(Game.elements[room]);
            Assert.Equal(Game.elements[room], orb.Item);
            Assert.Same(item.orbEmblem, orb.GetComponentInChildren<SpriteRenderer>().sprite);
            Assert.Same(item.orbMaterial, orb.GetComponent<Renderer>().material);
        }
    }

    [Fact]
    public void ADoorToldToCloseMidSlideTurnsAndEndsClosed()
    {
        var game = Fresh();
        game.Room(1).SendMessage("OnTriggerEnter", null);
        // Twenty frames are taken as enough to leave the door between its ends, at least 0.1 from
        // each.
        for (int i = 0; i < 20; i++) Host.Frame();
        var door = game.DoorOf(1, "nextRoomDoor");
        Assert.InRange(door.door.position.y, door.yClosed + 0.1f, door.yOpened - 0.1f);

        game.Room(1).SendMessage("OnTriggerExit", null);
        // After the exit the door has to reverse from mid-slide; 400 frames are taken as enough
        // for it to finish, and Host reports nothing busy.
        for (int i = 0; i < 400; i++) Host.Frame();
        Assert.False(Host.Busy);
        Assert.Equal(door.yClosed, door.door.position.y);
    }

    [Fact]
    public void LeavingARoomClosesItsDoorsAndKeepsTheCenterOpenAfterTheHub()
    {
        var game = Fresh();
        game.Move(1);
        game.Room(1).SendMessage("OnTriggerExit", null);
        Game.Settle();
        // Before any hub visit, leaving room 1 closes its center door too, leaving only the last
        // door open.
        Assert.Equal(new[] { false, false, false, true }, OpenDoors(game, 1));

        game.Move(5);
        game.Room(1).SendMessage("OnTriggerExit", null);
        Game.Settle();
        // After room 5 has been entered, leaving room 1 keeps its center door open.
        Assert.Equal(new[] { false, false, true, true }, OpenDoors(game, 1));
        Assert.Equal(game.DoorOf(1, "centerRoomDoor").yOpened, game.DoorOf(1, "centerRoomDoor").door.position.y);
    }

    [Fact]
    public void EnteringTheHubReopensTheRoomLeftAndTheHubsTriggers()
    {
        var game = Fresh();
        game.Move(1);
        game.hub.GetComponent<CenterRoom>().enabled = false;
        // The hub's second collider and its CenterRoom are disabled here so the test can show that
        // entering the hub turns them back on.
        game.hub.GetComponents<Collider>()[1].enabled = false;
        short seenByHandler = 0;
        // The handler reads the last visited room while the event runs; expecting 1 shows the
        // event fires before the manager records room 5.
        GameManager.playerRoomChanged += room => seenByHandler = GameManager.instance.getLastVisitedRoom();
        game.Move(5);

        Assert.True(game.hub.GetComponent<CenterRoom>().enabled);
        Assert.True(game.hub.GetComponents<Collider>()[1].enabled);
        Assert.Equal(new[] { false, false, true, true }, OpenDoors(game, 1));
        Assert.Equal(1, seenByHandler);
        Assert.Equal(5, GameManager.instance.getLastVisitedRoom());
    }

    [Fact]
    public void AnOrbTakesItsItemOnceFacesTheCameraAndHighlightsAndDisables()
    {
        var game = Fresh();
        var orb = Object.Instantiate(game.orbPrefab).GetComponent<OrbController>();
        orb.Item = ItemIndex.Water;
        // The second assignment is ignored, so the orb keeps Water.
        orb.Item = ItemIndex.Fire;
        Camera.main.transform.position = new Vector3(0, 0, -5);
        Host.Frame();

        var emblem = orb.GetComponentInChildren<SpriteRenderer>();
        Assert.Equal(ItemIndex.Water, orb.Item);
        Assert.Same(game.db.getItemData(ItemIndex.Water).orbEmblem, emblem.sprite);
        Assert.Same(game.db.getItemData(ItemIndex.Water).orbMaterial, orb.GetComponent<Renderer>().material);
        // With the camera at z = -5, facing it means the emblem's forward points straight down -z.
        Assert.Equal(-1, emblem.transform.forward.z);

        var particles = orb.GetComponent<ParticleSystem>();
        orb.startHighlight();
        Assert.True(particles.isPlaying);
        orb.stopHighlight();
        Assert.False(particles.isPlaying);
        // Stopping the highlight also clears the particles already emitted.
        Assert.Equal(0, particles.particleCount);
        orb.disable();
        Assert.True(orb.GetComponent<Rigidbody>().isKinematic);
        Assert.All(orb.GetComponentsInChildren<Collider>(), collider => Assert.False(collider.enabled));
        orb.enable();
        Assert.False(orb.GetComponent<Rigidbody>().isKinematic);
        Assert.All(orb.GetComponentsInChildren<Collider>(), collider => Assert.True(collider.enabled));
    }

    [Fact]
    public void AnOrbOfAnUnknownCodeOrWithoutMaterialKeepsThePrefabsLook()
    {
        var game = Fresh();
        var prefabEmblem = game.orbPrefab.GetComponentInChildren<SpriteRenderer>().sprite;
        var prefabMaterial = game.orbPrefab.GetComponent<Renderer>().material;
        var unknown = Object.Instantiate(game.orbPrefab).GetComponent<OrbController>();
        // Steam has no item data in this scene, so the orb keeps the prefab's sprite and material.
        unknown.Item = ItemIndex.Steam;
        Assert.Same(prefabEmblem, unknown.GetComponentInChildren<SpriteRenderer>().sprite);
        Assert.Same(prefabMaterial, unknown.GetComponent<Renderer>().material);

        var mudEmblem = new Sprite();
        // Mud is added with an emblem but no material, so only the sprite changes.
        game.db.addItem(ItemIndex.Mud, null, mudEmblem, null);
        var mud = Object.Instantiate(game.orbPrefab).GetComponent<OrbController>();
        mud.Item = ItemIndex.Mud;
        Assert.Same(mudEmblem, mud.GetComponentInChildren<SpriteRenderer>().sprite);
        Assert.Same(prefabMaterial, mud.GetComponent<Renderer>().material);
    }

    [Fact]
    public void ARecipeGivesItsResultInEitherOrder()
    {
        var game = Fresh();
        // Steam must be added first; without its item data the lookup below would throw.
        game.db.addItem(ItemIndex.Steam, null, null, null);

        Assert.Equal(ItemIndex.Steam, GameManager.instance.getResultedItem(ItemIndex.Water, ItemIndex.Fire));
        Assert.Equal(ItemIndex.Steam, GameManager.instance.getResultedItem(ItemIndex.Fire, ItemIndex.Water));
        // The Earth and Water recipe exists, yet Mud has no item data, which is why the next test
        // expects a throw for that pair.
        Assert.Equal(ItemIndex.Mud, game.db.findResult(ItemIndex.Earth, ItemIndex.Water));
        Assert.Equal(ItemIndex.Steam, GameManager.instance.getItemData(ItemIndex.Steam).Code);
        Assert.Null(GameManager.instance.getItemData(ItemIndex.Mud));
    }

    [Fact]
    public void ALookUpWithoutARecipeOrWithoutAResultItemThrows()
    {
        Fresh();
        var noRecipe = Assert.Throws<Exception>(() => GameManager.instance.getResultedItem(ItemIndex.Air, ItemIndex.Fire));
        var noItem = Assert.Throws<Exception>(() => GameManager.instance.getResultedItem(ItemIndex.Water, ItemIndex.Earth));
        // Both a missing recipe and a missing result item raise the same message, so callers
        // cannot tell them apart.
        Assert.Equal("No Item Data Found", noRecipe.Message);
        Assert.Equal("No Item Data Found", noItem.Message);
    }
}
