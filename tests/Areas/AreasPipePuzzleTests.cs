using UnityEngine;
using UnityEngine.Events;
using Xunit;
using Vector2 = UnityEngine.Vector2;

public class AreasPipePuzzleTests : EngineTest
{
    static SingleUseButton KickButton(string name)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        var button = go.AddComponent<SingleUseButton>();
        button.rb = go.AddComponent<Rigidbody2D>();
        button.km = go.AddComponent<KickModule>();
        button.km.rb = button.rb;
        go.SetActive(true);
        return button;
    }

    static PipePuzzle_Piece.PipePath Path(bool allowed, PipePuzzle_Direction end, Vector2 from, Vector2 to)
    {
        var path = new PipePuzzle_Piece.PipePath { isAllowed = allowed, LocalEndPoint = end };
        path.points = new[] { AreasKit.Point("p0", from), AreasKit.Point("p1", to) };
        return path;
    }

    // A straight pipe between its left and right sides, centred at x.
    static PipePuzzle_Piece StraightPiece(float x, PipePuzzle_Direction orientation)
    {
        var go = new GameObject("Piece");
        go.SetActive(false);
        var piece = go.AddComponent<PipePuzzle_Piece>();
        piece.rb = go.AddComponent<Rigidbody2D>();
        piece.Button = KickButton("PieceButton");
        piece.CurrentOrientation = orientation;
        piece.Path_FromLeft = Path(true, PipePuzzle_Direction.RIGHT, new Vector2(x - 1f, 0f), new Vector2(x + 1f, 0f));
        piece.Path_FromRight = Path(true, PipePuzzle_Direction.LEFT, new Vector2(x + 1f, 0f), new Vector2(x - 1f, 0f));
        piece.Path_FromUp = new PipePuzzle_Piece.PipePath();
        piece.Path_FromDown = new PipePuzzle_Piece.PipePath();
        go.SetActive(true);
        return piece;
    }

    // The puzzle's manager with its flow button, line and puffs, left inactive: the flow enters first
    // from the launcher's side and must leave last toward end.
    static PipePuzzle_Manager Manager(PipePuzzle_Piece first, PipePuzzle_Direction launcher, PipePuzzle_Piece last, PipePuzzle_Direction end, params SingleUseButton[] puzzleButtons)
    {
        var go = new GameObject("PipePuzzle");
        go.SetActive(false);
        var manager = go.AddComponent<PipePuzzle_Manager>();
        manager.FirstPiece = first;
        manager.LauncherPosition = launcher;
        manager.LastPiece = last;
        manager.EndDirection = end;
        manager.lineRenderer = go.AddComponent<LineRenderer>();
        manager.lineRenderer.sharedMaterial = new Material((Shader)null);
        manager.Button = KickButton("FlowButton");
        manager.Particles_NoWay = new GameObject("NoWay").AddComponent<ParticleSystem>();
        manager.Particles_Success = new GameObject("Success").AddComponent<ParticleSystem>();
        manager.OnSolved = new UnityEvent();
        manager.puzzleButtons = puzzleButtons;
        return manager;
    }

    [Fact]
    public void FlowThroughTurnedPiecesSolvesThePuzzleElseTheButtonResets()
    {
        PikuRig.Scene();
        PikuIdentity();
        var first = StraightPiece(0f, PipePuzzle_Direction.UP);
        var last = StraightPiece(2f, PipePuzzle_Direction.RIGHT);
        first.Neighbor_RIGHT = last;
        last.Neighbor_LEFT = first;

        var manager = Manager(first, PipePuzzle_Direction.LEFT, last, PipePuzzle_Direction.RIGHT, first.Button, last.Button);
        int solved = 0;
        manager.OnSolved.AddListener(() => solved++);
        first.manager = manager;
        last.manager = manager;
        manager.gameObject.SetActive(true);
        EngineLoop.Frame();

        // The last piece stands across the flow: the water stops at its entry, the button comes back up.
        manager.Button.OnPushed(null, Vector2.zero, Vector2.right);
        Assert.True(manager.Button.isOn);
        EngineLoop.Run(1f);
        Assert.False(manager.isSolved);
        Assert.False(manager.Button.isOn);
        Assert.Equal(new Vector3(1f, 0f, -3f), manager.Particles_NoWay.transform.position);
        Assert.Equal(0, solved);

        // Kicking the last piece turns it a quarter clockwise (RIGHT → DOWN): along the flow again.
        last.Button.OnPushed(null, Vector2.zero, Vector2.right);
        Assert.Equal(PipePuzzle_Direction.DOWN, last.CurrentOrientation);
        EngineLoop.Run(1.2f);
        Assert.True(last.isDoneAnimating);
        Assert.Equal(180f, Mathf.Repeat(last.rb.rotation, 360f), 2);
        Assert.False(last.Button.isOn);

        manager.Button.OnPushed(null, Vector2.zero, Vector2.right);
        EngineLoop.Run(1.2f);
        Assert.True(manager.isSolved);
        Assert.Equal(1, solved);
        Assert.True(manager.Button.isOn);
        Assert.Equal(3, manager.lineRenderer.positionCount);
        // Solved: the puzzle's buttons are held down, a kick no longer turns a piece.
        last.Button.OnPushed(null, Vector2.zero, Vector2.right);
        Assert.Equal(PipePuzzle_Direction.DOWN, last.CurrentOrientation);
    }

    [Fact]
    public void MovingAPieceDuringTheFlowStopsItAndALoopEndsAfterThirtyParts()
    {
        PikuRig.Scene();
        PikuIdentity();
        var a = StraightPiece(0f, PipePuzzle_Direction.UP);
        var b = StraightPiece(2f, PipePuzzle_Direction.UP);
        var manager = Manager(a, PipePuzzle_Direction.LEFT, b, PipePuzzle_Direction.UP);
        a.manager = manager;
        manager.gameObject.SetActive(true);
        EngineLoop.Frame();

        // a and b send the flow back and forth: never out toward UP, the count stops at 31 parts.
        a.Neighbor_RIGHT = b;
        b.Neighbor_LEFT = a;
        b.Neighbor_RIGHT = a;
        a.Neighbor_LEFT = b;
        int parts = 0;
        Assert.False(manager.CalculatePath(ref parts));
        Assert.Equal(31, parts);

        // Turning a piece while the flow runs ends it without the "no way" puff.
        manager.Button.OnPushed(null, Vector2.zero, Vector2.right);
        EngineLoop.Run(0.5f);
        a.Button.OnPushed(null, Vector2.zero, Vector2.right);
        Assert.False(manager.Button.isOn);
        EngineLoop.Frame();
        EngineLoop.Run(2f);
        Assert.False(manager.isSolved);
        Assert.Equal(Vector3.zero, manager.Particles_NoWay.transform.position);
    }

    [Fact]
    public void AFirstPieceTurnedAwayFromTheLauncherPuffsNoWayAndGivesPikuBackControl()
    {
        PikuRig.Scene();
        Piku piku = PikuIdentity();
        var first = StraightPiece(0f, PipePuzzle_Direction.UP);
        var manager = Manager(first, PipePuzzle_Direction.UP, first, PipePuzzle_Direction.RIGHT);
        manager.gameObject.SetActive(true);
        EngineLoop.Frame();

        // The first piece takes no flow from UP: nothing is drawn, the button comes back up and Piku moves again.
        manager.Button.OnPushed(null, Vector2.zero, Vector2.right);
        EngineLoop.Run(0.5f);
        Assert.False(manager.Button.isOn);
        Assert.True(manager.Particles_NoWay.isPlaying);
        Assert.Equal(NPC.behaviourEnum.PlayerInput, piku.behaviourState);
    }
}
