/*
 * Sells an object or a hat through the merchant's dialogue when the player activates the
 * ActionModule. Start first asks the InventoryManager whether the item is already owned; if so it
 * disables the stand and hides its objects, and it never subscribes Buy. Otherwise Buy starts the
 * _Buy coroutine, which pins Piku, asks, checks coins, charges, adds the item with its animation,
 * and finally gives control back to the player. GetPrice reads the price from the HatSO or
 * Inventory_Object that buyType selects.
 */
using Sirenix.OdinInspector;
using System.Collections;
using UnityEngine;

[SelectionBase]
public class BuyableObject : MonoBehaviour
{
    public enum BuyType
    {
        OBJECT,
        HAT
    }
    public bool hasBeenBought;

    [Space]
    [Header("Object Settings")]
    [InfoBox("Price is unused, put it in the object's asset", InfoMessageType.Info)]
    public int price;

    [Space]
    public BuyType buyType;
    [ShowIf("buyType", BuyType.OBJECT, true)]
    public Inventory_Object obj;
    [ShowIf("buyType", BuyType.OBJECT, true)]
    public string worldName;
    [ShowIf("buyType", BuyType.HAT, true)]
    public HatSO hat;

    /// <summary>
    /// Only the asset that matches buyType is read, so only that one needs to be assigned.
    /// </summary>
    public int GetPrice
    {
        get
        {
            if (buyType == BuyType.HAT)
                return hat.Price;
            return obj.Price;
        }
    }

    [Space]
    [Header("Dialogues")]
    public dialogueSegment dial_Buy;
    public dialogueSegment dial_NoMoney;
    public dialogueSegment dial_Success;

    [Space]
    [Header("References")]
    public GameObject[] goToDeactivate;
    public Transform particlePosition;
    public ActionModule am;
    public NPC Merchant;
    public SFX_Object SFX_OnBuy;
    public void Start()
    {
        if (buyType == BuyType.OBJECT)
        {
            // Objects are looked up together with worldName, so the same object can be owned
            // separately per world.
            if (InventoryManager.S.Object_AlreadyInInventory(obj, worldName)) //Object is already in inventory
            {
                am.enabled = false;
                hasBeenBought = true;
                for (int i = 0; i < goToDeactivate.Length; i++)
                {
                    goToDeactivate[i].SetActive(false);
                }
                return;
            }
        }
        else
        {
            if (InventoryManager.S.Hat_AlreadyInInventory(hat)) //Object is already in inventory
            {
                am.enabled = false;
                hasBeenBought = true;
                for (int i = 0; i < goToDeactivate.Length; i++)
                {
                    goToDeactivate[i].SetActive(false);
                }
                return;
            }
        }


        // Subscribed only when the item is not owned yet; the early returns above skip this line.
        am.Event_Activation += new System.Action<NPC, int>(Buy);
    }
    public void Buy(NPC piku, int param)
    {
        // The as cast gives null for an NPC that is not a Piku.
        StartCoroutine(_Buy(piku as Piku));
    }
    private IEnumerator _Buy(Piku piku)
    {
        piku.BehaviorStart_StickTo(direction.none);
        bool success = false;

        yield return Merchant._WaitForDialogue(dial_Buy, piku, DialMove.None);
        // Choice 0 of dial_Buy is taken as yes; any other choice skips straight to returning
        // control.
        success = DialogueManager.S.LastChoice == 0;
        if (success)
        {
            if (InventoryManager.S.Coins.CurrentCredit >= GetPrice)
            {
                ScreenEffects.S.LaunchSmallPuff(particlePosition.position);
                // The stand is disabled and hidden before coins are removed and before the add
                // animation runs, so it cannot be activated again while this coroutine waits.
                am.enabled = false;
                hasBeenBought = true;
                for (int i = 0; i < goToDeactivate.Length; i++)
                {
                    goToDeactivate[i].SetActive(false);
                }

                InventoryManager.S.Coins.RemoveCredit(GetPrice);


                if (buyType == BuyType.OBJECT)
                    yield return InventoryManager.S._AddObjectWithAnimation(obj, worldName, true);
                else
                    yield return InventoryManager.S._AddHatWithAnimation(hat, true);


                yield return Merchant._WaitForDialogue(dial_Success, piku, DialMove.None);
            }
            else
                yield return Merchant._WaitForDialogue(dial_NoMoney, piku, DialMove.None);
        }
        // Reached on every path (declined, too poor, or bought), so Piku is never left pinned by
        // BehaviorStart_StickTo.
        piku.PlayerInput();
        yield return null;
    }
}
