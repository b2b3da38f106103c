/*
 * Carries Piku, or Niku in co-op, through a pipe along the Nodes path when either end's action
 * module activates. A bump moves inside the pipe through one shared material. The coroutine
 * disables both ends, makes the body kinematic, eases it to the start node, and then steps it node
 * to node each fixed update while feeding the bump position and size to the shader. Past the last
 * node it restores input and dynamic physics, jumps the character and re-enables both ends. Start
 * runs SetupMaterials before hooking the modules.
 */
using UnityEngine;
using System.Collections;

public class PipeTravel : MonoBehaviour
{
    public ActionModule am_pointA;
    public ActionModule am_pointB;

    public Transform[] Nodes;


    const string size_STRING ="_BumpSize";
    const string pos_STRING = "_BumpP";

    int pos_ID;
    int size_ID;

    public MeshRenderer[]meshRenderers;
    Material mat_pipe;

    [Range(1f, 10f)]
    public float bumpSize = 1.5f;
    float reachDistance = 0.05f;

    public float speed = 7f;

    Piku currentPiku;
    float bump_zPos;

    public SFX_Object SFX_MetalClang;
    public SFX_Object SFX_Loop;
    public RumbleAsset rumble_onTravel;

    void SetupMaterials()
    {
        pos_ID = Shader.PropertyToID(pos_STRING);
        size_ID = Shader.PropertyToID(size_STRING);

        // Renderer.material returns an instance of the first renderer's material; giving that same
        // instance to every renderer lets one SetFloat or SetVector change the whole pipe.
        mat_pipe = meshRenderers[0].material;

        for (int i = 0; i < meshRenderers.Length; i++)
        {
            meshRenderers[i].sharedMaterial = mat_pipe;
        }

        bump_zPos = meshRenderers[0].transform.position.z + 0.2f;
    }


    void SetupActionModules ()
    {
        am_pointA.Event_Activation += Launch_FromA;
        am_pointB.Event_Activation += Launch_FromB;
    }

    void Launch_FromA(NPC npc, int param)
    {
        // Other NPCs are ignored; A starts at node 0 going forward, and B starts at the last node
        // going backward.
        if(npc == LevelSpecific.S.Piku)
        {
            currentPiku = LevelSpecific.S.Piku;
        }
        else if(GameManager.CurrentPlayMode == PlayMode.COOP && npc == LevelSpecific.S.Niku)
        {
            currentPiku = LevelSpecific.S.Niku;
        }
        else
        {
            return;
        }
        StartCoroutine(_LaunchTravel(currentPiku,  1));
    }
    void Launch_FromB(NPC npc, int param)
    {
        if (npc == LevelSpecific.S.Piku)
        {
            currentPiku = LevelSpecific.S.Piku;
        }
        else if (GameManager.CurrentPlayMode == PlayMode.COOP && npc == LevelSpecific.S.Niku)
        {
            currentPiku = LevelSpecific.S.Niku;
        }
        else
        {
            return;
        }
        StartCoroutine(_LaunchTravel(currentPiku,  -1));
    }

    IEnumerator _LaunchTravel(Piku piku, int direction)
    {
        // Both ends stay disabled until the trip ends, so no second launch can start mid-travel.
        am_pointA.Disable();
        am_pointB.Disable();

        piku.CustomMove();
        piku.CustomBehavior();

        piku.bodyRb.bodyType = RigidbodyType2D.Kinematic;
        piku.bodyRb.velocity = Vector2.zero;
        piku.bodyRb.angularVelocity = 0;
        piku.legSystem.Regroup();
        piku.legSystem.TuckIn(true);

        Vector3 posOnStart = piku.bodyRb.position;
        float angleOnStart = piku.bodyRb.rotation;
        int pointIndex = direction == 1? 0: Nodes.Length - 1;
        Vector2 startPos = Nodes[pointIndex].position +(Vector3.up*1.5f);

        // For 0.3 seconds of fixed steps the body eases toward 1.5 units above the first node
        // while its rotation swings to 0; it is then snapped to 1 unit above that node.
        for (float t = 0; t < 0.3f; t+=Time.fixedDeltaTime)
        {
            piku.bodyRb.position = Vector2.Lerp(posOnStart, startPos, EasingFunction.EaseInQuad(0,1, t/0.3f));
            piku.bodyRb.rotation = Mathf.LerpAngle(angleOnStart, 0, EasingFunction.EaseOutBack(0, 1f, t / 0.3f));

            yield return Yields.WaitForFixedUpdate;
        }
        piku.bodyRb.position = Nodes[pointIndex].position+Vector3.up;
        piku.bodyRb.rotation = 0;

        bool isDone = false;

        mat_pipe.SetFloat(size_ID, bumpSize);
        float currentBumpSize = 0f;
        int lastNodeIndex = direction == 1 ? Nodes.Length - 1 : 0;

        SoundSystem_SFXPlayer SP=  GameManager.SoundSystem.PlayW_LoopingSFX(SFX_Loop, piku.bodyTransform);
        // Niku vibrates player 1's controller, anyone else player 0's.
        Pikuniku.Rumble.RumbleInstance RI=PlayerManager.S.GetPlayer(piku == LevelSpecific.S.Niku ? 1 : 0).Vibrate_Loop(rumble_onTravel);
        while (!isDone)
        {
            // Distance is measured before the move, so a node counts as reached on the step after
            // arriving within reachDistance; each step covers speed times fixedDeltaTime, for
            // example 7 × 0.02 = 0.14 units.
            float distance = Vector2.Distance(piku.bodyRb.position, Nodes[pointIndex].position);
            piku.bodyRb.position = Vector2.MoveTowards(piku.bodyRb.position, Nodes[pointIndex].position,Time.fixedDeltaTime*speed);

            if (pointIndex != lastNodeIndex)
            {
                currentBumpSize = Mathf.Lerp(currentBumpSize, bumpSize, Time.fixedDeltaTime * (speed*0.5f));
            }
            else
            {
                // Near the final node the bump shrinks in proportion to the remaining distance: at
                // 0.75 of the 1.5 window it is half of bumpSize, and it reaches 0 on arrival.
                if(distance<=1.5f)
                {
                    float lerp = distance / 1.5f;
                    currentBumpSize = bumpSize * lerp;
                }
            }

            if (direction == 1)
            {
                if(distance<=reachDistance)
                {
                    pointIndex++;
                    if(SFX_MetalClang)
                    GameManager.SoundSystem.PlayW_SFX(SFX_MetalClang, piku.bodyRb.position);
                }

                // Passing the end of the array in either direction ends the loop.
                if(pointIndex>= Nodes.Length)
                {
                    isDone = true;
                }
            }
            else
            {
                if (distance <= reachDistance)
                {
                    pointIndex--;

                    if (SFX_MetalClang)
                        GameManager.SoundSystem.PlayW_SFX(SFX_MetalClang, piku.bodyRb.position);
                }

                if (pointIndex < 0)
                {
                    isDone = true;
                }
            }

            Vector3 bumpPos = piku.bodyRb.position;
            bumpPos.z = bump_zPos;
            mat_pipe.SetVector(pos_ID, bumpPos);
            mat_pipe.SetFloat(size_ID, currentBumpSize);

            yield return Yields.WaitForFixedUpdate;
        }
        // The looping sound and rumble stop before control returns to the player.
        SP.Stop();
        RI.Stop();

        piku.legSystem.TuckIn(false);
        piku.PlayerInput();
        piku.bodyRb.bodyType=RigidbodyType2D.Dynamic;
        piku.Jump(2, false);
         currentBumpSize = 0f;
        mat_pipe.SetFloat(size_ID, currentBumpSize);

        am_pointA.Enable();
        am_pointB.Enable();

    }

    // Start is called before the first frame update
    void Start()
    {
        SetupMaterials();
        SetupActionModules();
    }

    
    void OnDrawGizmosSelected()
    {
        if (Nodes == null) return;
        Gizmos.color = Color.red;
        for (int i = 1; i < Nodes.Length; i++)
        {
            Gizmos.DrawLine(Nodes[i].position, Nodes[i - 1].position);
        }
    }
}
