/*
 * An inventory slot for an Inventory_Object plus a stack count. It eases its scale and horizontal
 * position toward desired values and tilts while sliding. Setup assigns the object's mesh,
 * materials and display transform, and shows a count badge for stacks. SetDesiredScale (also
 * reached through OnSelect and OnDeselect) and SetDesiredPosition set targets and re-enable the
 * component. Update disables it once scale and position have both settled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class Inventory_ObjContainer : MonoBehaviour
{
    public RectTransform selfRect;
    public Image sprite;
    public Image countSprite;
    public TextMeshProUGUI countText;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public RectTransform meshRect;

    [Space]
    public Inventory_Object currentObject;
    public int CurrentCount;
    public Vector3 desiredScale = Vector3.one;
    private Vector3 currentScale = Vector3.one;
    public Vector2 desiredPosition = Vector2.left * 130f;
    private Vector2 currentPosition = Vector2.left * 130f;
    float speed = 20f;

    /// <summary>
    /// Starting x used to compute the first tilt.
    /// </summary>
    float previousPosition = -130f;

    public void OnValidate()
    {
        // Editor-time cache of the mesh RectTransform. meshFilter must be assigned or GetComponent
        // throws.
        meshRect = meshFilter.GetComponent<RectTransform>();
    }

    //A little more complex than needed because it's also a setter if the object is different from the one that's currently here
    public void Setup(Inventory_Object obj, int Count, bool ForceSetup = false)
    {
        // Re-applies whenever either the object or the count differs. ForceSetup refreshes even
        // when both are unchanged.
        if (!ForceSetup && obj == currentObject && Count == CurrentCount)
        {
            return;
        }
        currentObject = obj;
        CurrentCount = Count;
        // An ID of -1 hides the mesh but still runs the count logic below.
        if (obj.UniqueID == -1)
        {
            meshRenderer.enabled = false;
        }
        else
        {
            meshFilter.sharedMesh = obj.Mesh;
            meshRenderer.sharedMaterials = obj.Materials;
            meshRect.localEulerAngles = obj.InventoryRotation;
            meshRect.localScale = obj.InventoryScale;
            meshRect.anchoredPosition = obj.InventoryOffset;
            meshRenderer.enabled = true;
        }
        // The badge appears only for stacks of two or more; counts of 0 or 1 hide both text and
        // sprite.
        if (Count > 1)
        {
            countText.text = Count.ToString();
            countText.enabled = true;
            countSprite.enabled = true;
        }
        else
        {
            countText.enabled = countSprite.enabled = false;
        }
    }

    public void Update()
    {
        int closeEnough = 0;

        // The Vector3 scales convert to Vector2, so z does not affect settling and is set on the
        // snap.
        if (!MathHelpers.ApproximateVector2(currentScale, desiredScale, 0.01f))
        {
            currentScale = Vector3.Lerp(currentScale, desiredScale, Time.deltaTime * speed);
        }
        else
        {
            currentScale = desiredScale;
            closeEnough++;
        }

        if (!MathHelpers.ApproximateVector2(currentPosition, desiredPosition, 0.05f))
        {
            // Only x is eased; y comes from desiredPosition only when the snap branch runs.
            currentPosition.x = Mathf.Lerp(currentPosition.x, desiredPosition.x, Time.deltaTime * speed);
            // The tilt target in degrees is the x moved since last frame, eased at rate
            // deltaTime*30.
            selfRect.localEulerAngles = Vector3.forward * Mathf.LerpAngle(selfRect.localEulerAngles.z, selfRect.anchoredPosition.x - previousPosition, Time.deltaTime * 30f);
            previousPosition = selfRect.anchoredPosition.x;
        }
        else
        {
            currentPosition = desiredPosition;
            previousPosition = currentPosition.x;
            selfRect.localEulerAngles = Vector3.forward * 0;
            closeEnough++;
        }

        selfRect.localScale = currentScale;
        selfRect.anchoredPosition = currentPosition;

        if (closeEnough == 2)
        {
            enabled = false;
        }
    }


    public void OnSelect(Vector3 desiredScale)
    {
        SetDesiredScale(desiredScale);
    }

    public void OnDeselect(Vector3 desiredScale)
    {
        SetDesiredScale(desiredScale);
    }


    public void SetDesiredScale(Vector3 desiredScale)
    {
        this.desiredScale = desiredScale;
        // Reads the live scale so a new target starts from what is displayed.
        currentScale = selfRect.localScale;
        enabled = true;
    }
    public void SetDesiredPosition(Vector2 desiredPosition)
    {
        this.desiredPosition = desiredPosition;
        // Reads the live position for the same reason.
        currentPosition = selfRect.anchoredPosition;
        enabled = true;
    }
}
