/*
 * Utility whose ExposeInEditor-marked SetDrag gives every active Villager's body zero drag,
 * physMat as its physics material and the configured jumpPower.
 */
using UnityEngine;

public class SetVillagersDrag : MonoBehaviour
{
    public PhysicsMaterial2D physMat;

    public float jumpPower = 5.5f;

    [ExposeInEditor(RuntimeOnly = false)]
    private void SetDrag()
    {
        Villager[] array = (Villager[])Object.FindObjectsOfType(typeof(Villager));
        foreach (Villager villager in array)
        {
            villager.bodyRb.drag = 0f;
            villager.bodyRb.sharedMaterial = physMat;
            // Clearing the collider's own material lets the Rigidbody2D's shared material apply to
            // it.
            villager.bodyCollider.sharedMaterial = null;
            villager.jumpPower = jumpPower;
            Debug.Log("WE SET IT FOR " + villager.name + " !!!!!");
        }
    }
}
