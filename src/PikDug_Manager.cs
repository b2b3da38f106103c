/*
 * Runs a tile-based digging mini-game: _Launch takes over the camera and music behind transitions,
 * then calls ManualUpdate every frame until the key is found. Input picks a grid direction, and
 * LaunchCycle checks and digs the target cell. UpdateCycle slides the character one tile over
 * refreshRate seconds. OnCycleEnd then stops on the key, chains the next move if input is still
 * held, or rests. PikuCurrentPos is the cell the character stands on, and cycleDestination is the
 * cell it is moving to.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Tilemaps;
public class PikDug_Manager : MonoBehaviour
{
    public PikDug_Piku piku;
    
    /// <summary>
    /// True while the character is between two cells; input is read only when it is false or at the
    /// end of a cycle.
    /// </summary>
    [ReadOnly]
    public bool isInCycle;
    private float currentCycle;

    public Tilemap tilemap_sand;
    public Tilemap tilemap_colliders;
    public Tilemap tilemap_treasures;

    public Tile tile_wall;
    public Tile tile_key;

    public float refreshRate = 0.25f;

    static Vector2Int direction_UP = new Vector2Int(0, 1);
    static Vector2Int direction_DOWN = new Vector2Int(0, -1);
    static Vector2Int direction_RIGHT = new Vector2Int(1, 0);
    static Vector2Int direction_LEFT = new Vector2Int(-1, 0);
    static Vector2Int direction_NONE = new Vector2Int(0, 0);

    Vector2Int cycleDestination;

    public Vector3Int PikuCurrentPos = Vector3Int.zero;

    public Transform transform_Camera;
    public Camera cam;
    /// <summary>
    /// Only y is changed by UpdateCamera; x and z are set in _Launch, which must run first.
    /// </summary>
    private Vector3 camPosition;
    public int view_horizontalUnits;

    public Inventory_Object obj_key;
    public bool hasFoundKey;
    public SpriteRenderer sprite_title;
    public Transform transform_title;
    public PikDug_Villager[] villagers;
    public CamBounds camBounds_title;
    public CamBounds camBounds_start;
    public float axisMin = 0.2f;
    public SimpleAudioSource music;

    public SFX_Object SFX_Dig;

    private Color color_title = Color.white;

    public void ManualUpdate()
    {
        if(isInCycle)
        {
            UpdateCycle();
        }
        else
        {
            Vector2Int desiredDirection = GetInputs();
            if(desiredDirection != direction_NONE)
            {
                LaunchCycle(desiredDirection);
            }
        }

        UpdateCamera();
    }
    public void UpdateCamera()
    {
        // Snapping to sixteenths keeps the camera on a 16-per-unit grid: y 2.53 becomes
        // round(40.48)/16 = 40/16 = 2.5.
        camPosition.y = Mathf.Round(piku.selfTransform.position.y * 16f) / 16f;
        transform_Camera.position = camPosition;
    }

    private Vector2Int GetInputs()
    {
        float axis_h = PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).GetRewiredPlayer().GetAxis(0);
        float axis_v = PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).GetRewiredPlayer().GetAxis(33);

        // Horizontal input wins over vertical, so diagonals move sideways; axisMin is a dead zone
        // on each axis.
        if (axis_h > axisMin)
        {
            piku.Flip(1);
            return direction_RIGHT;
        }
        if (axis_h < -axisMin)
        {
            piku.Flip(-1);
            return direction_LEFT;
        }

        if (axis_v > axisMin)
        {
            return direction_UP;
        }
        if (axis_v < -axisMin)
        {
            return direction_DOWN;
        }

        return direction_NONE;
    }

    private void LaunchCycle(Vector2Int direction)
    {
        Vector3Int destination = Vector3Int.zero;
        destination.x = PikuCurrentPos.x + direction.x;
        destination.y = PikuCurrentPos.y + direction.y;

        if (tilemap_colliders.GetTile(destination) != null)
        {
            return;
        }
        // Sand is hidden by tinting it clear rather than removing it; the flags are cleared first
        // because a tile with a locked colour ignores SetColor. This runs before the wall check,
        // so sand over a wall is dug even though the move is refused.
        if(tilemap_sand.GetTile(destination) && tilemap_sand.GetColor(destination) != Color.clear)
        {
            tilemap_sand.SetTileFlags(destination, TileFlags.None);
            tilemap_sand.SetColor(destination, Color.clear);
            GameManager.SoundSystem.PlayW_SFX(SFX_Dig);
        }
        if(tilemap_treasures.GetTile(destination) == tile_wall)
        {
            return;
        }
        
        piku.Walk();
        cycleDestination.x = PikuCurrentPos.x + direction.x;
        cycleDestination.y = PikuCurrentPos.y + direction.y;
        currentCycle = 0;
        isInCycle = true;
    }
    private void OnCycleEnd(Vector2Int finalPosition)
    {
        PikuCurrentPos.x = finalPosition.x;
        PikuCurrentPos.y = finalPosition.y;

        // Landing on the key ends the game loop, because _Launch sees hasFoundKey and leaves its
        // loop.
        if(tilemap_treasures.GetTile(PikuCurrentPos) == tile_key)
        {
            hasFoundKey = true;
            piku.Rest();
            isInCycle = false;
            return;
        }

        // Input that is still held chains straight into the next tile, so holding a direction
        // walks without dropping into the Rest animation.
        Vector2Int inputDirection = GetInputs();
        if(inputDirection != direction_NONE)
        {
            isInCycle = false;
            LaunchCycle(inputDirection);
            if (isInCycle) return;
        }

        piku.Rest();
        isInCycle = false;

    }
    private void UpdateCycle()
    {
        float t = currentCycle / refreshRate;
        if (t >= 1)
        {
            t = 1;
            piku.selfTransform.localPosition = (Vector2)cycleDestination;
            OnCycleEnd(cycleDestination);
            return;
        }

        Vector2 pos = Vector2.Lerp((Vector3)PikuCurrentPos, cycleDestination, t);
        // Positions snap to sixteenths so the sprite moves in whole pixels: going from x 2 to 3 at
        // t 0.3 gives 2.3 × 16 = 36.8, which rounds to 37, giving 2.3125.
        pos.x = Mathf.Round(pos.x * 16f) / 16f;
        pos.y = Mathf.Round(pos.y * 16f) / 16f;
        piku.selfTransform.localPosition = pos;
        currentCycle += Time.deltaTime;
    }
    public IEnumerator _Launch(Piku realPiku)
    {
        realPiku.BehaviorStart_StickTo(direction.none);

        for (int i = 0; i < villagers.Length; i++)
        {
            villagers[i].enabled = true;
        }

        transform_title.localScale = Vector3.zero;
        TransitionModule.S.Close(1, TransitionModule.S.GetTransition(TransitionType.CIRCLE));
        while (TransitionModule.S.isPlaying) yield return null;

        cam = LevelSpecific.S.PikuCam.camComp;
        transform_Camera = LevelSpecific.S.PikuCam.camRig;
        LevelSpecific.S.PikuCam.isManual = true;
        // The camera is switched to manual so that only this coroutine moves it; it starts framed
        // on the title bounds, 1.5 units left of this object.
        LevelSpecific.S.PikuCam.camComp.orthographicSize = camBounds_title.GetSize();
        camPosition = transform.position;
        camPosition.x -= 1.5f;
        camPosition.z = LevelSpecific.S.PikuCam.camRig.position.z;
        camPosition.y = camBounds_title.position.y;


        transform_Camera.position = camPosition;


        // Int casts truncate toward zero, so the character's local position must already sit on
        // whole cells.
        PikuCurrentPos.x = (int)piku.selfTransform.localPosition.x;
        PikuCurrentPos.y = (int)piku.selfTransform.localPosition.y;


        GameManager.SoundSystem.WorldMusic.Pause(1);
        yield return Yields.WaitForASemiSec;
        TransitionModule.S.Open(1, TransitionModule.S.GetTransition(TransitionType.CIRCLE));
        while (TransitionModule.S.isPlaying) yield return null;
        yield return Yields.WaitForASemiSec;
        music.Play(0);

        // The title grows from 0 to full size over one second in sixteenth steps, giving a stepped
        // pixel look.
        for (float i = 0; i < 1; i += Time.deltaTime)
        {
            float desiredScale = i / 1;
            desiredScale = Mathf.Round(desiredScale * 16f) / 16f;
            transform_title.localScale = Vector3.one * desiredScale;
            yield return null;
        }
        transform_title.localScale = Vector3.one;
        yield return Yields.WaitFor3Secs;
        float camPosOnStart = transform_Camera.position.y;
        // Over two seconds the camera pans from the title to the character while the title fades
        // out, both snapped to sixteenths; each frame re-reads the character's y.
        for (float i = 0; i < 2; i += Time.deltaTime)
        {
            float pikuPos = piku.selfTransform.position.y;
            float desiredPosition = Mathf.Lerp(camPosOnStart, pikuPos, i / 2);
            desiredPosition = Mathf.Round(desiredPosition * 16f) / 16f;
            camPosition.y = desiredPosition;
            transform_Camera.position = camPosition;

            float desiredAlpha = 1 - (i / 2);
            desiredAlpha = Mathf.Round(desiredAlpha * 16f) / 16f;
            color_title.a = desiredAlpha;
            sprite_title.color = color_title;
            yield return null;
        }

        color_title.a = 0;
        sprite_title.color = color_title;

        // The game loop runs one ManualUpdate per frame until OnCycleEnd reports the key.
        while (!hasFoundKey)
        {
            ManualUpdate();
            yield return null;
        }
        yield return InventoryManager.S._AddObjectWithAnimation(obj_key, "LAKE_CabinKey");

        yield return Yields.WaitForASec;
        music.Stop(2);
        TransitionModule.S.Close(1, TransitionModule.S.GetTransition(TransitionType.CIRCLE));
        while (TransitionModule.S.isPlaying) yield return null;

        // After the closing transition, the mini-game objects are disabled and the normal camera
        // returns to the real character.
        for (int i = 0; i < villagers.Length; i++)
        {
            villagers[i].enabled = false;
        }

        piku.enabled = false;
        LevelSpecific.S.PikuCam.isManual = false;
        PikuCamera_SinglePlayer.S.ResetToDefaultPiku();
        PikuCamera_SinglePlayer.S.ResetToStartSize();
        PikuCamera_SinglePlayer.S.InstantMove(realPiku.bodyTransform.position);
        yield return Yields.WaitForASec;

    }
}
