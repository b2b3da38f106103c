/*
 * Keeps a fixed set of hat objects and puts one at a time on Piku. PutHat finds the requested
 * asset in hats, takes off any current hat, parents the chosen hat to Piku's mask or hat anchor,
 * and records its UniqueID in the current save slot. RemoveHat reverses these steps. CurrentHat
 * holds the worn index, and LaunchHatAction forwards calls to that hat's script.
 */
using System;
using UnityEngine;

public class HatPool : MonoBehaviour
{
    public HatElement[] hats;
    public Action<HatSO> OnHatWear;
    /// <summary>
    /// Index into hats of the worn hat; -1 means no hat, and every method checks for it before
    /// indexing.
    /// </summary>
    int CurrentHat = -1;
    public SFX_Object SFX_PutOnHat;

    public bool LaunchHatAction(NPC npc, Transform target, Action<NPC, int> Callback = null)
    {
        // Returns false when no hat is worn or the worn hat has no script, so the caller knows
        // that no action or callback was started.
        if (CurrentHat == -1) return false;
        if (hats[CurrentHat].hatPrefab_script == null) return false;

        hats[CurrentHat].hatPrefab_script.LaunchAction(npc, target, Callback);
        return true;
    }

    /// <summary>
    /// Linear search by asset: returns the first matching index, or -1 when the asset is not in the
    /// pool.
    /// </summary>
    public int GetHatPrefab(HatSO asset)
    {
        for (int i = 0; i < hats.Length; i++)
        {
            if (!hats[i].hatAsset.Equals(asset))
                continue;
            return i;
        }
        return -1;
    }


    public void PutHat(HatSO asset, Piku piku, bool withAnimation = true)
    {
        // A null asset, a UniqueID of -1, or an asset not in the pool all mean bare-headed, so the
        // current hat is removed.
        if(asset == null || asset.UniqueID == -1)
        {
            RemoveHat(piku);
            return;
        }
        int index = GetHatPrefab(asset);

        if (index < 0 )
        {
            RemoveHat(piku);
            return;
        }

        // A swap goes through RemoveHat, which already plays the put-on sound, so this flag skips
        // a second play below.
        bool wasPreviouslyWearing = false;
        if(CurrentHat != -1)
        {
            RemoveHat(piku);
            wasPreviouslyWearing = true;
        }

        if (hats[index].hatAsset.hideEyes) piku.Face.eyes.gameObject.SetActive(false);

        // Masks and hats use different anchors on Piku; the local transform is reset so the prefab
        // sits exactly on its anchor.
        hats[index].hatPrefab_Transform.parent = hats[index].hatAsset.isAMask ? piku.hatSystem.maskTransform : piku.hatSystem.hatTransform;
        hats[index].hatPrefab_Transform.localScale = new Vector3(1, 1, 1);
        hats[index].hatPrefab_Transform.localEulerAngles = new Vector3(0, 0, 0);
        hats[index].hatPrefab_Transform.localPosition = new Vector3(0, 0, 0);
        if (withAnimation)
        {
            ScreenEffects.S.LaunchSmallPuff(hats[index].hatPrefab_Transform.position);
            piku.Act(expressionEnum.surprised,0.5f);
            if(!wasPreviouslyWearing)GameManager.SoundSystem.PlayW_SFX(SFX_PutOnHat, piku.hatSystem.hatTransform.position);
        }

        hats[index].hatPrefab.SetActive(true);
        if (hats[index].hatPrefab_script)
        {
            hats[index].hatPrefab_script.OnSpawn(piku);
        }
        CurrentHat = index;
        // The save slot stores the hat's UniqueID, not its pool index.
        GameManager.CurrentSlot.CurrentHat = hats[index].hatAsset.UniqueID;
        
        piku.actionDetector.Refresh(true);
    }

    public void RemoveHat(Piku piku)
    {
        if (CurrentHat < 0) return;
        if (hats[CurrentHat].hatAsset.hideEyes) piku.Face.eyes.gameObject.SetActive(true);

        ScreenEffects.S.LaunchSmallPuff(hats[CurrentHat].hatPrefab_Transform.position);
        piku.Act(expressionEnum.surprised, 0.5f);

        // The hat goes back under the pool object and is hidden before OnDespawn runs on its
        // script.
        hats[CurrentHat].hatPrefab_Transform.parent = transform;
        hats[CurrentHat].hatPrefab_Transform.localScale = new Vector3(1, 1, 1);
        hats[CurrentHat].hatPrefab_Transform.position = new Vector3(0, 0, 0);
        
        hats[CurrentHat].hatPrefab.SetActive(false);
        if (hats[CurrentHat].hatPrefab_script)
        {
            hats[CurrentHat].hatPrefab_script.OnDespawn(piku);
        }
        CurrentHat = -1;
        GameManager.CurrentSlot.CurrentHat = -1;

        piku.actionDetector.Refresh(true);
        GameManager.SoundSystem.PlayW_SFX(SFX_PutOnHat, piku.hatSystem.hatTransform.position);
    }

    public bool CheckCurrentHat(HatSO hatToCheck)
    {
        if (CurrentHat < 0) return false;
        return hatToCheck.Equals(hats[CurrentHat].hatAsset);
    }

    [Serializable]
    public class HatElement
    {
        public HatSO hatAsset;
        public GameObject hatPrefab;
        public Transform hatPrefab_Transform;
        public HatScript hatPrefab_script;
    }
}
