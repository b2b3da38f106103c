/*
 * One cell of the inventory window. Setup shows what it holds (an Inventory_Object or a HatSO, as the
 * mesh the asset gives for the inventory, with the count when more than one; null empties it);
 * OnSelected/OnDeselected grow it to selectedScale or bring it back to its rest size.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_InventoryCompartment : MonoBehaviour
{
    public RectTransform selfRect;
    public MeshFilter meshFilter;
    public MeshRenderer meshRenderer;
    public RectTransform meshRect;
    public Image countSprite;
    public TextMeshProUGUI countText;

    public Vector3 selectedScale = new Vector3(1.2f, 1.2f, 1.2f);

    public Object content;
    public int count;
    public bool isSelected;

    public void Setup(Object content, int count = 1)
    {
        this.content = content;
        this.count = content ? count : 0;

        Inventory_Object obj = content as Inventory_Object;
        HatSO hat = content as HatSO;
        if (obj && obj.UniqueID != -1)
        {
            ShowMesh(obj.Mesh, obj.Materials, obj.InventoryOffset, obj.InventoryScale, obj.InventoryRotation);
        }
        else if (hat)
        {
            ShowMesh(hat.Mesh, hat.Materials, hat.InventoryOffset, hat.InventoryScale, hat.InventoryRotation);
        }
        else if (meshRenderer)
        {
            meshRenderer.enabled = false;
        }

        bool showCount = this.count > 1;
        if (countText)
        {
            countText.text = showCount ? this.count.ToString() : string.Empty;
            countText.enabled = showCount;
        }
        if (countSprite)
        {
            countSprite.enabled = showCount;
        }
    }

    void ShowMesh(Mesh mesh, Material[] materials, Vector3 offset, Vector3 scale, Vector3 rotation)
    {
        if (meshFilter)
        {
            meshFilter.sharedMesh = mesh;
        }
        if (meshRenderer)
        {
            meshRenderer.sharedMaterials = materials;
            meshRenderer.enabled = true;
        }
        if (meshRect)
        {
            meshRect.anchoredPosition = offset;
            meshRect.localScale = scale;
            meshRect.localEulerAngles = rotation;
        }
    }

    public void OnSelected()
    {
        isSelected = true;
        if (selfRect)
        {
            selfRect.localScale = selectedScale;
        }
    }

    public void OnDeselected()
    {
        isSelected = false;
        if (selfRect)
        {
            selfRect.localScale = Vector3.one;
        }
    }
}
