/*
 * Gates a temple door behind a number of apples placed on an altar. The placed count is persisted
 * under a DataManager key. Start rebuilds the altar visuals from that count: apple slots filled,
 * appendage pairs raised, and the door either hidden or in place. Activating the action module
 * starts a coroutine that takes apples from the inventory one at a time and animates each. When
 * the count reaches NeededApple it slides the door away. It then saves the count and the slot, and
 * gives control back.
 */
using System;
using System.Collections;
using Pikuniku;
using Pikuniku.Persistence;
using Pikuniku.Quest;
using Rewired;
using UnityEngine;

public class MountainVillage_TempleEntrance : MonoBehaviour
{
    public int NeededApple = 3;
    public Inventory_Object Apple;
    public MeshRenderer[] ApplesRenderer;
    public Material FullMat;
    public Material EmptyMat;

    public ActionModule am;

    public Transform SlideDoorTransform;
    public Door templeDoor;

    /// <summary>
    /// Apples placed so far. It is loaded in Start and also indexes the renderer and appendage for
    /// the next apple to place.
    /// </summary>
    public int CurrentAppleCount;

    public Transform FakeAppleTransform;
    public Transform ApplePath_Start;
    public Transform ApplePath_End;
    public float ApplePath_Duration;

    public AppendiceDual[] Appendices;

    public ParticleSystem DoorParticles;
    public Transform DoorDefaultPos;
    public Transform DoorHidePos;
    public ParticleSystem RoofParticles;

    public Transform LookTarget_Appendices;



    public SFX_Object SFX_Apple1;
    public SFX_Object SFX_Apple2;
    public SFX_Object SFX_Apple3;

    public RumbleAsset rumble_doorOpen;
    public RumbleAsset rumble_app;

    void Start()
    {
        CurrentAppleCount = DataManager.Get<int>("MOUNTAIN_TempleApple");
        // Only an exact match counts as open, and a higher stored count falls to the partial
        // branch.
        if (CurrentAppleCount == NeededApple)
        {
            InstantSetupOpen();
        }
        else
        {
            templeDoor.actionModule.enabled = false;
            SlideDoorTransform.position = DoorDefaultPos.position;
            for (int i = 0; i < ApplesRenderer.Length; i++)
            {
                // i + 1 <= count fills slots 0 to count-1: with count 2, slots 0 and 1 are full
                // and slot 2 is empty.
                if (i + 1 <= CurrentAppleCount)
                {
                    ApplesRenderer[i].sharedMaterial = FullMat;
                }
                else
                {
                    ApplesRenderer[i].sharedMaterial = EmptyMat;
                }
            }
            for (int i = 0; i < Appendices.Length; i++)
            {
                if (i + 1 <= CurrentAppleCount)
                {
                    Appendices[i].SetAngle(1);
                }
                else
                {
                    Appendices[i].SetAngle(0);
                }
            }
        }
        // The handler is subscribed in both branches, but in the open state InstantSetupOpen has
        // already disabled am.
        am.Event_Activation += AddApple;
    }

    private void InstantSetupOpen()
    {
        am.enabled = false;
        for (int i = 0; i < ApplesRenderer.Length; i++)
            ApplesRenderer[i].sharedMaterial = FullMat;
        for (int i = 0; i < Appendices.Length; i++)
            Appendices[i].SetAngle(1);
        templeDoor.actionModule.enabled = true;
        SlideDoorTransform.position = DoorHidePos.position;
    }

    public void AddApple(NPC piku, int param)
    {
        // Checking first means that without an apple the player is neither locked nor saved.
        if (!InventoryManager.S.Object_CheckForTypePossession(Apple, 1)) return;
        StartCoroutine(_AddApple());
    }

    IEnumerator _AddApple()
    {
        bool isDone = false;
        LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.none);
        // The loop keeps placing apples while the inventory still has one and the count is below
        // NeededApple, so a single activation can place several.
        while (!isDone)
        {
            if (InventoryManager.S.Object_CheckForTypePossession(Apple, 1))
            {
                // Only counts 0 to 2 have a sound, and at higher counts the apple is placed
                // silently.
                if (CurrentAppleCount == 0)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_Apple1,1);
                }
                else if (CurrentAppleCount == 1)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_Apple2,1);
                }
                else if (CurrentAppleCount == 2)
                {
                    GameManager.SoundSystem.PlayW_SFX(SFX_Apple3,1);
                }
                InventoryManager.S.Object_Remove(Apple);
                FakeAppleTransform.position = ApplePath_Start.position;
                LevelSpecific.S.Piku.LookIntenselyAt(FakeAppleTransform);
                ScreenEffects.S.LaunchPuffParticle(ApplePath_Start.position);
                yield return Yields.WaitForASemiSec;
                for (float i = 0; i < ApplePath_Duration; i += Time.deltaTime)
                {
                    // The fake apple follows an ease-in-quart curve from start to end, then snaps
                    // to the exact end point after the loop.
                    FakeAppleTransform.position = Vector3.Lerp(ApplePath_Start.position, ApplePath_End.position, EasingFunction.EaseInQuart(0, 1, i / ApplePath_Duration));
                    yield return null;
                }
                FakeAppleTransform.position = ApplePath_End.position;
                // The current count is still the index of the apple being placed, because it is
                // incremented only after the appendage animation.
                ApplesRenderer[CurrentAppleCount].sharedMaterial = FullMat;
                LevelSpecific.S.Piku.LookStopIntense(FakeAppleTransform);

                yield return Yields.WaitForASec;

                LevelSpecific.S.Piku.LookIntenselyAt(LookTarget_Appendices);
                LevelSpecific.S.PikuCam.StartShake(0.25f);
                var RI_App = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_app);
                for (float i = 0; i < 1.25f; i += Time.deltaTime)
                {
                    // The matching appendage pair rises from angle fraction 0 to 1 over 1.25
                    // seconds.
                    Appendices[CurrentAppleCount].SetAngle(i / 1.25f);
                    yield return null;
                }
                RI_App.Stop();
                LevelSpecific.S.PikuCam.StopShake();
                LevelSpecific.S.Piku.LookStopIntense(LookTarget_Appendices);
                CurrentAppleCount++;
                yield return Yields.WaitForASemiSec;
                if (CurrentAppleCount >= NeededApple)
                    isDone = true;
            }
            else
            {
                isDone = true;
            }
        }

        // The door opens only when the count exactly equals NeededApple.
        if (CurrentAppleCount == NeededApple)
        {
            am.enabled = false;

            yield return Yields.WaitForASec;

            LevelSpecific.S.Piku.LookIntenselyAt(templeDoor.doorTransform);
            var RI = PlayerManager.S.GetPlayer(0).Vibrate_Loop(rumble_doorOpen);
            LevelSpecific.S.PikuCam.StartShake(0.25f);
            RoofParticles.Play();
            DoorParticles.Play();
            LevelSpecific.S.Piku.BehaviorStart_StickTo(direction.left);
            LevelSpecific.S.Piku.Jump(2);
            LevelSpecific.S.Piku.Act(expressionEnum.surprised, 0.25f);
            for (float i = 0; i < 3.5f; i += Time.deltaTime)
            {
                // The door slides linearly to its hidden position over 3.5 seconds, then snaps
                // there, and only after that is the temple door's action module enabled.
                SlideDoorTransform.position = Vector3.Lerp(DoorDefaultPos.position, DoorHidePos.position, i / 3.5f);
                yield return null;
            }
            SlideDoorTransform.position = DoorHidePos.position;
            RI.Stop();
            LevelSpecific.S.PikuCam.StopShake();
            DoorParticles.Stop();
            RoofParticles.Stop();
            LevelSpecific.S.Piku.LookStopIntense(templeDoor.doorTransform);
            templeDoor.actionModule.enabled = true;
        }
        // The count is saved and the slot written even when the loop placed no apple.
        DataManager.Set<int>("MOUNTAIN_TempleApple", CurrentAppleCount);
        SlotManager.S.Save(LevelSpecific.S.Save_AtRuntime, true);
        LevelSpecific.S.Piku.PlayerInput();
    }

    /// <summary>
    /// Pair of appendage transforms sharing one Z angle, lerped between minAngle and maxAngle: with
    /// min 0, max 90 and lerp 0.5, both get 45.
    /// </summary>
    [System.Serializable]
    public class AppendiceDual
    {
        public Transform LeftApp;
        public Transform RightApp;
        public float minAngle;
        public float maxAngle;

        public void SetAngle(float lerp)
        {
            LeftApp.localEulerAngles = Mathf.Lerp(minAngle, maxAngle, lerp) * Vector3.forward;
            RightApp.localEulerAngles = Mathf.Lerp(minAngle, maxAngle, lerp) * Vector3.forward;
        }
    }
}
