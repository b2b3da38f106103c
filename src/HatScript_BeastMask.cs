/*
 * Makes the hat roar when spawned and on each dab of the wearer, with a 0.35 s cooldown. It plays
 * scale, shake and rotation juice and a sound. Then, unless dialogue is playing, it finds NPC
 * colliders within 7 units of the wearer. Each villager that is calm, walking, awake and not
 * kinematic jumps and looks surprised.
 */
using UnityEngine;

public class HatScript_BeastMask : HatScript
{
    public AutoJuicer autoJuicer;
    private float cooldown;

    public SFX_Object SFX_Roar;

    private Villager npc_toFear;
    /// <summary>
    /// The buffer size caps OverlapCircleNonAlloc at four colliders per roar.
    /// </summary>
    private Collider2D[] rayHits = new Collider2D[4];

    public override void OnSpawn(Piku piku)
    {
        // npc must be set before Roar, because Roar reads npc.bodyTransform.
        this.npc = piku;
        Roar();
        piku.Event_OnDab += Roar;
        base.OnSpawn(piku);
    }

    public override void OnDespawn(Piku piku)
    {
        piku.Event_OnDab -= Roar;
        base.OnDespawn(piku);
    }

    private void Roar()
    {
        if (Time.time < cooldown)
            return;

        // A roar at t = 10 blocks further roars until t = 10.35.
        cooldown = Time.time + 0.35f;

        autoJuicer.Launch_Scale(Vector3.one * 0.5f, 0.65f, AutoJuicer.EasingTypes.CUBIC_OUT);
        autoJuicer.Launch_Shake(0.075f, 0.075f, 0.45f, AutoJuicer.EasingTypes.CUBIC_OUT);
        autoJuicer.Launch_Rotation(Vector3.forward * 10, 0.6f, AutoJuicer.EasingTypes.ELASTIC_OUT);

        GameManager.SoundSystem.PlayW_SFX(SFX_Roar, (Vector2)autoJuicer.animatedTransform.position, 1);

        if (GameManager.dialogueIsPlaying)
            return;

        int npcCount = Physics2D.OverlapCircleNonAlloc(npc.bodyTransform.position, 7f, rayHits, Layers.Bitwise.NPC);

        if (npcCount <= 0)
            return;

        for (int i = 0; i < npcCount; i++)
        {
            Debug.Log(rayHits[i].name, rayHits[i]);

            // Colliders that don't map to a villager are skipped.
            if (!LevelSpecific.S.GetVillager(rayHits[i], out npc_toFear))
                continue;

            Debug.Log("GOT AN NPC " + npc.name);

            if (npc_toFear.isAngry)
                continue;

            if (npc_toFear.state_Movement != NPC.movementEnum.Walk)
                continue;

            if (npc_toFear.isSleeping)
                continue;
            if (npc_toFear.bodyRb.isKinematic)
                continue;

            npc_toFear.Jump(1.25f, true, NPC.movementEnum.None);

            npc_toFear.Act(expressionEnum.surprised, 0.75f, true);
        }
    }
}
