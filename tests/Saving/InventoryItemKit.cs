/*
 * Item makes pick-up assets with a name, id and price, an empty mesh, no materials and unit scale.
 * Animation stores such assets in an InventoryManager's database. It then hangs two children under
 * one wrapper: a mesh object, and a text that carries a wave effect and an audio source.
 */
using TMPro;
using UnityEngine;

// What the inventory prefab holds for its "you got an item" animation, and a pick-up item asset.
public static class InventoryItemKit
{
    public static Inventory_Object Item(string name, int id, int price = 1)
    {
        var item = ScriptableObject.CreateInstance<Inventory_Object>();
        item.name = name;
        item.UniqueID = id;
        item.Price = price;
        item.Name_Singular = name;
        item.Mesh = new Mesh();
        item.Materials = new Material[0];
        item.InventoryScale = Vector3.one;
        return item;
    }

    // Gives the inventory its add animation and puts the items into its database.
    public static void Animation(InventoryManager inventory, params Inventory_Object[] items)
    {
        // The database array is replaced first and MakeDictionaries is called after it, so the
        // lookup tables are rebuilt from these items.
        inventory.ObjectsDatabase.Objects = items;
        inventory.MakeDictionaries();

        var wrapper = new GameObject("AddAnimation", typeof(RectTransform));
        inventory.Anim_Wrapper = (RectTransform)wrapper.transform;
        var objectGo = new GameObject("AnimObject", typeof(RectTransform));
        objectGo.transform.SetParent(wrapper.transform);
        inventory.Anim_ObjectRect = (RectTransform)objectGo.transform;
        inventory.Anim_meshFilter = objectGo.AddComponent<MeshFilter>();
        inventory.Anim_meshRenderer = objectGo.AddComponent<MeshRenderer>();
        var textGo = new GameObject("AnimText", typeof(RectTransform));
        textGo.transform.SetParent(wrapper.transform);
        inventory.Anim_AutoText = textGo.AddComponent<AutoText_UI>();
        inventory.Anim_AutoText.text = textGo.AddComponent<TextMeshProUGUI>();
        inventory.Anim_AutoText.fontSettings = MenuKit.Fonts();
        // The text reads from a static sheet, an empty asset here, and its wave effect starts
        // switched off.
        inventory.Anim_AutoText.dialogueSheetType = AutoText_UI.DialSheetType.STATIC;
        inventory.Anim_AutoText.staticDialSheet = ScriptableObject.CreateInstance<staticDialSO>();
        inventory.Anim_TextFX = textGo.AddComponent<TextFX_Wave>();
        inventory.Anim_TextFX.m_TextComponent = inventory.Anim_AutoText.text;
        inventory.Anim_TextFX.enabled = false;
        inventory.Anim_AudioSource = textGo.AddComponent<SimpleAudioSource>();
        inventory.Anim_AudioSource.AS = textGo.AddComponent<AudioSource>();
        // The wrapper ends at zero scale, so the whole display starts collapsed.
        inventory.Anim_Wrapper.localScale = Vector3.zero;
    }
}
