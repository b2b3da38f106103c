/*
 * Carries characters along a rope between pointA and pointB and draws the rope sagging under each
 * rider. A ZiplinePoint activation calls Action, whose coroutine tweens the character onto the
 * start point, starts the rolling loop sound and calls AttachNPC. Each FixedUpdate moves every
 * NPCOnZipline by elapsed time and collects the sag points. It then releases finished riders
 * through RemoveDone and DetachNPC and redraws the line. Rumble loops start on attach and stop on
 * detach only for Piku and, in co-op, Niku. SetUpLineRenderer is an editor-callable builder for
 * the two endpoint ActionModules.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Pikuniku.MenuRumbleManager;

[SelectionBase]
public class Zipline : MonoBehaviour
{
    #region var
    public Transform pointA;
    public Transform pointB;

    /// <summary>
    /// Buffer for the three-point line drawn by DrawLine(Vector3).
    /// </summary>
    Vector3[] points = new Vector3[3];
    public LineRenderer lineRendo;
    public float thickness = 5;
    public Color couleur = Color.black;

    public bool UsedForNavigation = true;

    /// <summary>
    /// Riders currently on the line. AttachNPC sets ShouldDraw to true, and FixedUpdate clears it
    /// once the list is empty.
    /// </summary>
    List<NPCOnZipline> OnTheZipline = new List<NPCOnZipline>(8);
    bool ShouldDraw = false;

    [Space]
    [Header("Audio")]
    public SFX_Object SFX_ZiplineJump;
    public SFX_Object SFX_ZiplineRoll;
    public SFX_Object SFX_ZiplineClick;
    public SFX_Object SFX_ziplineRelease;

    [Space]
    [Header("Rumble")]
    public RumbleAsset Rumble_Zipline;

    /// <summary>
    /// Rebuilt every FixedUpdate while there are riders: both endpoints plus one sag point per
    /// active rider.
    /// </summary>
    List<Vector3> LinePoints = new List<Vector3>(30);
    #endregion


    #region Work
    /// <summary>
    /// a is the StartPoint set on ZiplinePoint: 0 rides from A to B, and any other value rides from
    /// B to A.
    /// </summary>
    public void Action(int a, NPC npc) {
        Vector3 _start;
        Vector3 _end;

        if (a == 0) {
            _start = pointA.position;
            _end = pointB.position;
        }
        else {
            _start = pointB.position;
            _end = pointA.position;
        }

        StartCoroutine(_ziplineLaunch(_start, _end, npc));
    }


    public void DrawLine(Vector3 controlPoint) {
        points[0] = pointA.position;
        points[1] = controlPoint;
        points[2] = pointB.position;

        // All three points share one z, 0.1 behind pointA.
        points[0].z = points[1].z = points[2].z = pointA.position.z + 0.1f;

        lineRendo.SetPositions(points);
    }

    [Button(ButtonSizes.Medium), ExposeInEditor(RuntimeOnly = false)]
    public void SetUpLineRenderer() {
        lineRendo.positionCount = 3;

        // The midpoint as control point draws the rope straight while nobody rides it.
        DrawLine(Vector3.Lerp(pointA.position, pointB.position, 0.5f));

        /// Point A
        ZiplinePoint pointA_script = pointA.GetComponent<ZiplinePoint>();
        GameObject pointA_GO;

        // An existing child with this name is reused, so running the builder again does not add
        // duplicates.
        if (pointA.transform.Find("PointA_ActionModule"))
            pointA_GO = pointA.transform.Find("PointA_ActionModule").gameObject;
        else
            pointA_GO = new GameObject("PointA_ActionModule");

        pointA_GO.transform.parent = pointA;
        pointA_GO.transform.localPosition = Vector3.zero;

        pointA_script.actionModule = pointA_GO.transform.GetOrAddComponent<ActionModule>();
        pointA_script.actionModule.MakeTrigger();
        pointA_script.actionModule.MakeCustomOrigin();
        pointA_script.actionModule.MakeUITrackPoint();
        // The UI tracking point sits half a unit above the endpoint.
        pointA_script.actionModule.CustomTrackingPoint.localPosition = Vector3.up * 0.5f;
        pointA_script.actionModule.ActionType = ActionTypeEnum.ZIPLINE;
        pointA_script.actionModule.OnlyWhenWalking = false;
        pointA_script.actionModule.ActivatedBy = ActionWhoCanEnum.PikuAndNpc;
        pointA_script.actionModule.TriggerCollider.radius = 2.5f;
        pointA_script.script = this;
        pointA_script.StartPoint = 0;

        //ReInit Zipline
        pointA_script.enabled = false;
        pointA_script.enabled = true;
        pointA_script.actionModule.enabled = false;
        pointA_script.actionModule.enabled = true;
        /// Point A

        /// Point B
        ZiplinePoint pointB_script = pointB.GetComponent<ZiplinePoint>();
        GameObject pointB_GO;

        if (pointB.transform.Find("PointB_ActionModule"))
            pointB_GO = pointB.transform.Find("PointB_ActionModule").gameObject;
        else
            pointB_GO = new GameObject("PointB_ActionModule");

        pointB_GO.transform.parent = pointB;
        pointB_GO.transform.localPosition = Vector3.zero;

        pointB_script.actionModule = pointB_GO.transform.GetOrAddComponent<ActionModule>();
        pointB_script.actionModule.MakeTrigger();
        pointB_script.actionModule.MakeCustomOrigin();
        pointB_script.actionModule.MakeUITrackPoint();
        pointB_script.actionModule.CustomTrackingPoint.localPosition = Vector3.up * 0.5f;
        pointB_script.actionModule.ActionType = ActionTypeEnum.ZIPLINE;
        pointB_script.actionModule.OnlyWhenWalking = false;
        pointB_script.actionModule.ActivatedBy = ActionWhoCanEnum.PikuAndNpc;
        pointB_script.actionModule.TriggerCollider.radius = 2.5f;
        pointB_script.script = this;
        // StartPoint 1 makes an activation at B ride toward A.
        pointB_script.StartPoint = 1;

        //ReInit Zipline
        pointB_script.enabled = false;
        pointB_script.enabled = true;
        pointB_script.actionModule.enabled = false;
        pointB_script.actionModule.enabled = true;
        /// Point B
    }

    /// <summary>
    /// The rider is appended, which is why the rumble instance is assigned to the last element of
    /// the list.
    /// </summary>
    public void AttachNPC(NPC npc, Vector3 startPosition, Vector3 endPosition, SoundSystem_SFXPlayer AS) {
        OnTheZipline.Add(new NPCOnZipline(npc, startPosition, endPosition, AS));
        ShouldDraw = true;

        //Player's Rumble
        if (npc == LevelSpecific.S.Piku)
            OnTheZipline[OnTheZipline.Count - 1].rumbleInstance = PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_Loop(Rumble_Zipline);
        else if (GameManager.CurrentPlayMode == PlayMode.COOP && npc == LevelSpecific.S.Niku)
            OnTheZipline[OnTheZipline.Count - 1].rumbleInstance = PlayerManager.S.GetPlayer(LevelSpecific.S.Niku.PlayerID).Vibrate_Loop(Rumble_Zipline);
    }

    /// <summary>
    /// Releases a rider: plays the release sound, stops the roll loop and gives control back to
    /// physics. It then applies an impulse of 15 along the ride direction plus an upward velocity
    /// equal to direction.y. A ride from (0,0) to (10,0) has direction (1,0), giving an impulse of
    /// (15,0) and no extra upward speed.
    /// </summary>
    public void DetachNPC(NPCOnZipline npc) {
        GameManager.SoundSystem.PlayW_SFX(SFX_ziplineRelease, npc.npc.bodyTransform.position);

        if(npc.audiosource)
            npc.audiosource.Stop();
        npc.npc.bodyRb.isKinematic = false;
        npc.npc.MoveStart_Fall(NPC.movementEnum.Jump);
        npc.npc.bodyRb.AddForce(npc.direction * 15, ForceMode2D.Impulse);
        npc.npc.bodyRb.velocity += Vector2.up * npc.direction.y;

        //Player's Rumble
        if(npc.npc == LevelSpecific.S.Piku)
            npc.rumbleInstance.Stop();
        else if (GameManager.CurrentPlayMode == PlayMode.COOP && npc.npc == LevelSpecific.S.Niku)
            npc.rumbleInstance.Stop();
    }

    /// <summary>
    /// After each removal the scan restarts, because RemoveAt shifts later indices; it ends after a
    /// pass that removes nothing. Riders are detached in list order.
    /// </summary>
    void RemoveDone() {
        bool loop = false;

        while (!loop) {
            bool somethingHasChange = false;

            for (int i = 0; i < OnTheZipline.Count; i++) {
                if (OnTheZipline[i].isDone) {
                    DetachNPC(OnTheZipline[i]);
                    OnTheZipline.RemoveAt(i);
                    somethingHasChange = true;
                    break;
                }
            }

            if (!somethingHasChange)
                loop = true;
        }
    }


    /// <summary>
    /// Sorts the line points from right to left
    /// </summary>
    public int CompareVec3X(Vector3 a, Vector3 b) {
        // Returns -1 when a lies further right, so sorting orders points from largest x to
        // smallest.
        return a.x - b.x > 0 ? -1 : 1;
    }

    public void DrawLine() {
        // Drawing is skipped off-screen, but LinePoints is still rebuilt each tick.
        if (!lineRendo.isVisible)
            return;

        // Sorting by x threads the sag points between the endpoints. With A at x=0, B at x=10 and
        // a rider at x=4, the order becomes B, rider, A.
        LinePoints.Sort(CompareVec3X);

        lineRendo.positionCount = LinePoints.Count;
        lineRendo.SetPositions(LinePoints.ToArray());

    }

    public void FixedUpdate() {
        if (!ShouldDraw)
            return;

        // Once the last rider is gone, drawing stops and the line keeps its last positions.
        if (OnTheZipline.Count == 0) {
            ShouldDraw = false;
            return;
        }

        LinePoints.Clear();


        LinePoints.Add(pointA.position + Vector3.forward * 0.1f);
        LinePoints.Add(pointB.position + Vector3.forward * 0.1f);

        for (int i = 0; i < OnTheZipline.Count; i++) {
            // SetPoint moves the body every tick. A rider that reaches the end on this tick is
            // left out of the line and detached by RemoveDone.
            OnTheZipline[i].SetPoint();
            if(!OnTheZipline[i].isDone)
                LinePoints.Add(OnTheZipline[i].ziplinePoint);
        }

        RemoveDone();

        DrawLine();
    }
    #endregion

    IEnumerator _ziplineLaunch(Vector3 startPosition, Vector3 endPosition, NPC npc) {

        npc.CustomMove(null);

        if(npc is TwoLeggedNPC)
            ((TwoLeggedNPC)npc).legSystem.ForceBodyType(RigidbodyType2D.Dynamic, true);

        // Kinematic, so only MovePosition moves the body during the ride; DetachNPC turns physics
        // back on.
        npc.bodyRb.bodyType = RigidbodyType2D.Kinematic;
        npc.bodyRb.velocity = Vector2.zero;

        if (npc is TwoLeggedNPC)
            ((TwoLeggedNPC)npc).legSystem.SetBend(false,false);


        Vector3 direction = (endPosition - startPosition).normalized;

        GameManager.SoundSystem.PlayW_SFX(SFX_ZiplineJump, npc.bodyRb.position);

        Vector2 tweenStartPosition = npc.bodyRb.position;
        // The first leg aims one unit above the start point, easing out.
        Vector2 tweenEndPosition = new Vector2(startPosition.x, startPosition.y + 1);
        // The first leg takes 0.07 seconds per unit, so a 10-unit approach lasts 0.7 seconds.
        float tweenDuration = Vector2.Distance(tweenStartPosition, tweenEndPosition) * 0.07f;

        for (float t = 0; t < tweenDuration; t += Time.fixedDeltaTime) {
            npc.bodyRb.MovePosition(Vector2.Lerp(tweenStartPosition, tweenEndPosition, EasingFunction.EaseOutSine(0, 1, t / tweenDuration)));
            yield return new WaitForFixedUpdate();
        }

        tweenStartPosition = npc.bodyRb.position;
        tweenEndPosition = startPosition;
        // The second leg runs linearly at 0.05 seconds per unit. Both loops stop once t passes the
        // duration, so each leg starts from wherever the body actually ended up.
        tweenDuration = Vector2.Distance(tweenStartPosition, tweenEndPosition) * 0.05f;

        for (float t = 0; t < tweenDuration; t += Time.fixedDeltaTime) {
            npc.bodyRb.MovePosition(Vector2.Lerp(tweenStartPosition, tweenEndPosition, t / tweenDuration));
            yield return new WaitForFixedUpdate();
        }

        GameManager.SoundSystem.PlayW_SFX(SFX_ZiplineClick, 0.03f);

        SoundSystem_SFXPlayer loopMachine = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_ZiplineRoll, npc.bodyTransform);
        npc.bodyRb.velocity = Vector2.zero;
        // Attaching only after the approach makes NPCOnZipline record the Time.fixedTime at which
        // the ride itself begins.
        AttachNPC(npc, startPosition, endPosition, loopMachine);
    }


    /// <summary>
    /// Per-rider ride state, in which position depends only on fixed time elapsed since attach.
    /// </summary>
    public class NPCOnZipline {
        /// <summary>
        /// Scales the downward sag subtracted from the rider's straight-line position.
        /// </summary>
        float mass = 2.5f;
        public NPC npc;
        float TimeOnStart;

        float lerp;
        public Vector3 npcPoint;
        Vector3 startPosition;
        Vector3 endPosition;
        public bool isDone;

        public float duration;
        public Vector2 direction;
        public SoundSystem_SFXPlayer audiosource;
        public Vector3 ziplinePoint;

        public Pikuniku.Rumble.RumbleInstance rumbleInstance;

        public NPCOnZipline(NPC npc, Vector3 startPosition, Vector3 endPosition, SoundSystem_SFXPlayer AS) {

            this.npc = npc;
            this.startPosition = startPosition;
            this.endPosition = endPosition;
            npcPoint = startPosition;
            // The ride takes 0.05 seconds per unit, so a 10-unit rope takes 0.5 seconds.
            // Vector2.Distance ignores z.
            duration = Vector2.Distance(startPosition, endPosition) * 0.05f;
            TimeOnStart = Time.fixedTime;
            this.direction = (endPosition - startPosition).normalized;
            audiosource = AS;
        }

        public void SetPoint() {
            // Fraction of the ride elapsed, clamped to 0..1 by InverseLerp.
            lerp = Mathf.InverseLerp(TimeOnStart, TimeOnStart + duration, Time.fixedTime);
            npcPoint = Vector3.Lerp(startPosition, endPosition, lerp);

            // The input is mirrored around 0.5, so the sag is symmetric: lerp 0.3 and lerp 0.7
            // give the same dip.
            float t = lerp > 0.5f ? EasingFunction.EaseOutCubic(0, 1, 1.0f - lerp) : EasingFunction.EaseOutCubic(0, 1, lerp);
            npcPoint.y -= mass * (t);

            npc.bodyRb.MovePosition(npcPoint);
            ziplinePoint = npcPoint;
            // The line point shares the endpoints' z offset of 0.1.
            ziplinePoint.z = startPosition.z + 0.1f;

            // The final MovePosition on the tick that sets isDone targets the end position with no
            // sag mirrored from the start.
            if (lerp >= 1)
                isDone = true;
        }
    }
}
