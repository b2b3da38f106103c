/*
 * Three area mechanisms are each driven by a BaseButton or Lever and checked over engine time. An
 * explosive barrel burns its fuse, explodes, saves its puzzle ID and briefly becomes a camera
 * target. A blocker slides between two pins. The lake mine elevator descends and then loads the
 * mine scene. Each object is built inactive, wired, activated, and given a frame before it is
 * triggered.
 */
using Pikuniku.Persistence;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;

public class AreasMineTests : EngineTest
{
    /// <summary>
    /// Builds a barrel inactive, leaving activation to the caller. ShouldBeSaved with PuzzleID 4242
    /// links it to a saved puzzle flag. With a fuse, it gets a three-point line from x 0 to 2
    /// burned at speed 10.
    /// </summary>
    static Mine_ExplosiveBarrel Barrel(BaseButton button, bool withFuse)
    {
        var go = new GameObject("Barrel");
        go.SetActive(false);
        var barrel = go.AddComponent<Mine_ExplosiveBarrel>();
        barrel.button = button;
        barrel.meshFilter = go.AddComponent<MeshFilter>();
        barrel.meshRenderer = go.AddComponent<MeshRenderer>();
        barrel.mesh_intact = new Mesh();
        barrel.mesh_exploded = new Mesh();
        barrel.meshFilter.sharedMesh = barrel.mesh_intact;
        barrel.collido = go.AddComponent<CircleCollider2D>();
        barrel.particles_explosion = go.AddComponent<ParticleSystem>();
        barrel.particles_smoke = new GameObject("Smoke").AddComponent<ParticleSystem>();
        barrel.ShouldBeSaved = true;
        barrel.PuzzleID = 4242;
        barrel.withFuse = withFuse;
        if (withFuse)
        {
            var fuseGo = new GameObject("Fuse");
            barrel.fuse = fuseGo.AddComponent<Fuse>();
            barrel.fuse.lineRenderer = fuseGo.AddComponent<LineRenderer>();
            barrel.fuse.lineRenderer.positionCount = 3;
            barrel.fuse.lineRenderer.SetPositions(new[] { new Vector3(0f, 0f, 0f), new Vector3(1f, 0f, 0f), new Vector3(2f, 0f, 0f) });
            barrel.fuse.particles = fuseGo.AddComponent<ParticleSystem>();
            barrel.fuse.transform_particles = new GameObject("Spark").transform;
            barrel.fuse.speed = 10f;
        }
        return barrel;
    }

    [Fact]
    public void BarrelButtonBurnsTheFuseThenExplodesAndSavesThePuzzle()
    {
        AreasKit.Scene();
        AreasKit.Slots();
        var button = Make<BaseButton>();
        var barrel = Barrel(button, true);
        barrel.gameObject.SetActive(true);
        // A live barrel sits disabled until its button turns on.
        EngineLoop.Frame();
        Assert.False(barrel.enabled);

        button.TurnIt_ON();
        Assert.True(barrel.enabled);
        Assert.False(barrel.hasExploded);
        // Once lit, the fuse burns and the barrel must explode within 2 s of engine time.
        Assert.True(StoryRig.RunUntil(() => barrel.hasExploded, 2f));
        Assert.True(barrel.fuse.isDone);
        Assert.Same(barrel.mesh_exploded, barrel.meshFilter.sharedMesh);
        Assert.False(barrel.collido.enabled);
        // The explosion stores puzzle 4242 as done, and the camera adds the barrel as an extra
        // target.
        Assert.True(DataManager.GetPuzzle(4242));
        Assert.Contains(barrel.transform, PikuCamera_SinglePlayer.S.AdditionalTargets);
        // Two seconds later the barrel disables itself and leaves the camera's target list.
        EngineLoop.Run(2f);
        Assert.False(barrel.enabled);
        Assert.DoesNotContain(barrel.transform, PikuCamera_SinglePlayer.S.AdditionalTargets);

        // A saved barrel comes back exploded without effects, and its button no longer does anything.
        var button2 = Make<BaseButton>();
        // This barrel reuses puzzle ID 4242, which is already saved, so on its first frame it
        // comes up exploded, hidden and without a collider.
        var saved = Barrel(button2, false);
        saved.gameObject.SetActive(true);
        EngineLoop.Frame();
        Assert.True(saved.hasExploded);
        Assert.False(saved.meshRenderer.enabled);
        Assert.False(saved.collido.enabled);
        button2.TurnIt_ON();
        // Pressing its button changes nothing: the filter keeps the intact mesh.
        Assert.Same(saved.mesh_intact, saved.meshFilter.sharedMesh);
    }

    /// <summary>
    /// The blocker's pins are 4 units apart, at (3,0) and (3,4).
    /// </summary>
    [Fact]
    public void LeverSlidesTheBlockerBetweenItsPinsAndStopsAtEachEnd()
    {
        AreasKit.Scene();
        var leverGo = new GameObject("Lever");
        leverGo.SetActive(false);
        var lever = leverGo.AddComponent<Lever>();
        var go = new GameObject("Blocker");
        go.SetActive(false);
        var blocker = go.AddComponent<Mine_Blocker>();
        blocker.lever = lever;
        blocker.rb = go.AddComponent<Rigidbody2D>();
        blocker.rb.bodyType = RigidbodyType2D.Kinematic;
        blocker.lineRenderer = go.AddComponent<LineRenderer>();
        blocker.lineRenderer.positionCount = 2;
        blocker.pin_DOWN = AreasKit.Point("Down", new Vector2(3f, 0f));
        blocker.pin_UP = AreasKit.Point("Up", new Vector2(3f, 4f));
        go.SetActive(true);
        EngineLoop.Frame();
        Assert.False(blocker.enabled);

        lever.TurnIt_ON();
        // After 0.5 s it is mid-travel, between y 1.5 and 2.5, so about 3 to 5 units per second.
        // By 1.5 s in all it sits exactly on the up pin and disables itself.
        EngineLoop.Run(0.5f);
        Assert.InRange(blocker.rb.position.y, 1.5f, 2.5f);
        EngineLoop.Run(1f);
        Assert.Equal(new Vector2(3f, 4f), blocker.rb.position);
        Assert.False(blocker.enabled);
        // The line renderer's end point follows the blocker.
        Assert.Equal(new Vector3(3f, 4f, 0f), blocker.lineRenderer.GetPosition(1));

        // Turning the lever off sends it back to the down pin within 1.2 s, closed and disabled.
        lever.TurnIt_OFF();
        EngineLoop.Run(1.2f);
        Assert.Equal(new Vector2(3f, 0f), blocker.rb.position);
        Assert.False(blocker.isOpen);
        Assert.False(blocker.enabled);
    }

    [Fact]
    public void ElevatorButtonTakesPikuDownThenSwipesToTheMine()
    {
        // The build holds Lake and scene_Mine, with Lake active, so the later scene switch can be
        // seen by name.
        SceneManager.ClearBuild();
        SceneManager.AddToBuild("Lake");
        SceneManager.AddToBuild("scene_Mine");
        SceneManager.LoadScene("Lake");
        EngineLoop.Frame();
        AreasKit.Scene();
        var button = Make<BaseButton>();
        var go = new GameObject("Elevator");
        go.SetActive(false);
        go.transform.position = new Vector3(2f, 0.5f, 0f);
        var elevator = go.AddComponent<Lake_MineElevator>();
        elevator.button = button;
        elevator.rb = go.AddComponent<Rigidbody2D>();
        elevator.rb.bodyType = RigidbodyType2D.Kinematic;
        var box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(2f, 1f);
        elevator.collido = box;
        elevator.scene_Mine = ScriptableObject.CreateInstance<SceneSO>();
        elevator.scene_Mine.SceneName = "scene_Mine";
        elevator.lr_left = new GameObject("CableL").AddComponent<LineRenderer>();
        elevator.lr_right = new GameObject("CableR").AddComponent<LineRenderer>();
        elevator.lr_left.positionCount = 2;
        elevator.lr_right.positionCount = 2;
        elevator.pinL_UP = AreasKit.Point("LU", new Vector2(1f, 10f));
        elevator.pinR_UP = AreasKit.Point("RU", new Vector2(3f, 10f));
        elevator.pinL_DOWN = AreasKit.Point("LD", new Vector2(1f, 0.5f));
        elevator.pinR_DOWN = AreasKit.Point("RD", new Vector2(3f, 0.5f));
        // The down pins are parented to the elevator while keeping their world positions, so they
        // move down with it.
        elevator.pinL_DOWN.SetParent(go.transform, true);
        elevator.pinR_DOWN.SetParent(go.transform, true);
        go.SetActive(true);
        EngineLoop.Frame();

        button.TurnIt_ON();
        // The button starts the descent within 5 s. The body's velocity then equals the elevator's
        // velocity field, and the camera stops following.
        Assert.True(StoryRig.RunUntil(() => elevator.rb.velocity.y < 0f, 5f));
        Assert.Equal(elevator.velocity, elevator.rb.velocity);
        Assert.False(LevelSpecific.S.PikuCam.shouldFollow);
        EngineLoop.Run(0.5f);
        Assert.True(elevator.rb.position.y < 0f);
        // The left cable's second point tracks the body's y to three decimals.
        Assert.Equal(elevator.rb.position.y, elevator.lr_left.GetPosition(1).y, 3);
        // The scene is still Lake while descending; the mine scene loads within the next 6 s.
        Assert.Equal("Lake", SceneManager.GetActiveScene().name);
        Assert.True(StoryRig.RunUntil(() => SceneManager.GetActiveScene().name == "scene_Mine", 6f));
    }
}
