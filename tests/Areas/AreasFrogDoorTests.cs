/*
 * Builds the temple frog room around the real Piku. The tooth starts on the frog's mouth and the
 * door at its hidden point. The near-frog event trigger starts away from Piku. The door's action
 * module shows whether the door is usable. One test moves the trigger onto Piku, waits for the
 * tooth to land and become catchable, then marks it caught. The other starts with
 * FOREST_TempleDone saved and expects the door open at once.
 */
using Pikuniku.Event;
using Pikuniku.Persistence;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Xunit;

// The temple frog drops its tooth when Piku comes near; once the tooth is caught the door slides open.
public class AreasFrogDoorTests : EngineTest
{
    /// <summary>
    /// Returns the room with its object inactive. Each test switches it on once Piku and any saved
    /// flag are in place.
    /// </summary>
    static Forest_Temple_FrogRoom Room(Piku piku)
    {
        var go = new GameObject("FrogRoom");
        go.SetActive(false);
        var room = go.AddComponent<Forest_Temple_FrogRoom>();
        room.piku = piku;
        room.smr_mouth = new GameObject("Mouth").AddComponent<SkinnedMeshRenderer>();
        room.smr_mouth.sharedMesh = new Mesh { name = "FrogWithTooth" };
        room.mesh_toothless = new Mesh { name = "Toothless" };
        room.rb_tooth = new GameObject("Tooth").AddComponent<Rigidbody2D>();
        // Zero gravity keeps the tooth on the mouth until the room moves it.
        room.rb_tooth.gravityScale = 0f;
        room.rb_door = new GameObject("DoorBody").AddComponent<Rigidbody2D>();
        // A kinematic door is left alone by gravity, so it stays at the hidden point until the
        // room moves it.
        room.rb_door.bodyType = RigidbodyType2D.Kinematic;
        var catchGo = new GameObject("Tooth_Catch");
        catchGo.SetActive(false);
        room.objCatch_tooth = catchGo.AddComponent<ObjectCatch>();
        // The catch object is a child of the tooth body, so it moves with the tooth and starts
        // hidden.
        catchGo.transform.SetParent(room.rb_tooth.transform, false);
        room.objCatch_tooth.collido = catchGo.AddComponent<CircleCollider2D>();
        room.objCatch_tooth.objTransform = catchGo.transform;
        room.objCatch_tooth.rendo = catchGo.AddComponent<MeshRenderer>();
        room.pos_toothOnMouth = AreasKit.Point("ToothOnMouth", new Vector2(30f, 4f));
        room.pos_toothOnGround = AreasKit.Point("ToothOnGround", new Vector2(30f, 0.5f));
        room.pos_doorHidden = AreasKit.Point("DoorHidden", new Vector2(40f, -6f));
        room.pos_doorShow = AreasKit.Point("DoorShow", new Vector2(40f, 0f));
        room.rb_door.position = room.pos_doorHidden.position;
        room.rb_tooth.position = room.pos_toothOnMouth.position;
        room.particles_door = new GameObject("DoorParticles").AddComponent<ParticleSystem>();
        room.trigger_nearFrog = new GameObject("NearFrog").AddComponent<EventTrigger>();
        // The 6 by 6 trigger fires only once the test moves it onto Piku's body.
        room.trigger_nearFrog.transform.position = new Vector2(30f, 1f);
        room.trigger_nearFrog.size = new Vector2(6f, 6f);
        room.doorScript = new GameObject("Door").AddComponent<Door>();
        room.doorScript.actionModule = room.doorScript.gameObject.AddComponent<ActionModule>();
        room.doorScript.actionModule.TriggerCollider = room.doorScript.gameObject.AddComponent<CircleCollider2D>();
        return room;
    }

    [Fact]
    public void TheToothDropsNearTheFrogAndOnceCaughtTheDoorOpensAndTheFlagIsSet()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        AreasKit.Inventory();
        Piku piku = LevelSpecific.S.Piku;
        var room = Room(piku);
        room.gameObject.SetActive(true);
        EngineLoop.Run(0.5f);

        // Far from the frog nothing happens: the door stays shut and the tooth hidden.
        Assert.False(room.doorScript.actionModule.enabled);
        Assert.False(room.objCatch_tooth.gameObject.activeSelf);
        Assert.Equal(-6f, room.rb_door.position.y);

        room.trigger_nearFrog.transform.position = piku.bodyRb.transform.position;
        // The tooth's catch collider turns on when the drop is over, by which time the mouth shows
        // the toothless mesh.
        Assert.True(StoryRig.RunUntil(() => room.objCatch_tooth.collido.enabled, 8f));
        Assert.True(room.objCatch_tooth.gameObject.activeSelf);
        Assert.Same(room.mesh_toothless, room.smr_mouth.sharedMesh);
        EngineLoop.Frame();
        // One frame later the tooth rests on its ground point, within 0.01, and Piku is back under
        // player input.
        Assert.True(Vector2.Distance(room.pos_toothOnGround.position, room.rb_tooth.position) < 0.01f);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
        EngineLoop.Run(1f);
        Assert.False(room.doorScript.actionModule.enabled);

        // Setting Collected by hand takes the place of Piku catching the tooth.
        room.objCatch_tooth.Collected = true;
        Assert.True(StoryRig.RunUntil(room.IsDone, 8f));
        Assert.True(room.doorScript.actionModule.enabled);
        // The door is open when its body sits at the shown point (40, 0).
        Assert.Equal(new Vector2(40f, 0f), room.rb_door.position);
        Assert.True(DataManager.Get("FOREST_TempleDone", false));
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
    }

    [Fact]
    public void WithTheTempleDoneTheDoorIsOpenAtOnce()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        AreasKit.Inventory();
        DataManager.Set("FOREST_TempleDone", true);
        var room = Room(LevelSpecific.S.Piku);
        // The action module is switched off first, so finding it enabled afterwards can only come
        // from the room.
        room.doorScript.actionModule.enabled = false;
        room.gameObject.SetActive(true);
        // Two frames, with no waiting, are enough when the flag is already saved. The tooth is
        // never shown.
        EngineLoop.Frame();
        EngineLoop.Frame();

        Assert.True(room.IsDone());
        Assert.True(room.doorScript.actionModule.enabled);
        Assert.Equal(new Vector2(40f, 0f), room.rb_door.position);
        Assert.False(room.objCatch_tooth.gameObject.activeSelf);
    }
}
