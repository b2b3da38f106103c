/*
 * Makes a world object that a Piku can pick up into the inventory, or that takes a matching object
 * out of the inventory when ToRemove is set. Awake registers it with ObjectManager for
 * persistence. Start adds it to the inventory's scene table under its GameObject name and fills in
 * any missing collider or renderer. On a valid touch the object hides itself. A coroutine freezes
 * the Piku, plays the add animation and restores input, and only then fires Listener and marks the
 * object as collected. Setup builds the mesh, renderer and trigger collider from an
 * Inventory_Object in code.
 */
using System.Collections;
using Pikuniku.Persistence;
using Sirenix.OdinInspector;
using UnityEngine;

/// <summary>
/// Permet de ramasser un objet
/// </summary>
[SelectionBase]
public class ObjectCatch : PersistentMonoBehaviour<ObjectCatch, PersistentObjectCatch>
{
    public Inventory_Object obj;
    public Transform objTransform;

    public bool ToRemove;

    [SpaceAttribute] [HeaderAttribute("Audio")]
    public SFX_Object SFX_ObjectCatch;

    public bool Collected;
    public Collider2D collido;
    public bool shouldHover = true;
    [ReadOnly] public int UniqueID = -1;
    public Renderer rendo;

    public float hoverSpeed = 3f;
    public float hoverOffset = 0.5f;
    private float CurrentOffset;

    public UnityEngine.Events.UnityEvent Listener = new UnityEngine.Events.UnityEvent();

    private void OnValidate()
    {
        // An ID is only assigned while UniqueID is still negative, so later validations keep the
        // same ID.
        if (UniqueID < 0) UniqueID = PribezaHelpers.GetRandomID();
    }

    public string worldName => transform.name;

    #region UnityFonctions

    private void Awake()
    {
        ObjectManager.S.Register(this);
    }

    void Start()
    {
        // The key is worldName, which is the GameObject name, and the same string is passed to the
        // add animation.
        InventoryManager.S.ObjectsInScene.Add(worldName, this);

        if (collido == null) collido = GetComponent<Collider2D>();
        if (rendo == null) rendo = objTransform.GetComponent<Renderer>();
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        // Catching is refused after collection, for anything that isn't a Piku, and while any menu
        // is open (OpenedMenu not 0).
        if (Collected || !hit.IsPiku() || GameManager.OpenedMenu != 0) return;
        collido.enabled = false;
        // ToRemove takes the object out of the inventory with no animation, and it leaves
        // Collected untouched.
        if (ToRemove)
        {
            InventoryManager.S.Object_Remove(obj);
        }
        else
        {
            StartCoroutine(_CatchObject(LevelSpecific.S.lastAskedPiku));
        }

        collido.enabled = false;
        rendo.enabled = false;
    }

    IEnumerator _CatchObject(Piku piku)
    {
        piku.BehaviorStart_StickTo(direction.none);

        yield return null;
        yield return InventoryManager.S._AddObjectWithAnimation(obj, worldName, false);
        yield return null;

        piku.PlayerInput();

        // Listener fires only after the animation has finished and player input is back.
        Listener.Invoke();

        Collected = true;
    }

    #endregion


    public void Setup(string Name, Inventory_Object io)
    {
        name = Name;
        obj = io;

        // An existing "Mesh" child is reused if there is one; otherwise one is created. Either way
        // it is re-parented and centred on this transform.
        Transform objMesh = transform.Find("Mesh");
        if (!objMesh) objMesh = new GameObject("Mesh").transform;
        {
            objMesh.parent = transform;
            objMesh.localPosition = Vector3.zero;
        }

        objTransform = objMesh;
        rendo = objMesh.GetOrAddComponent<MeshRenderer>();
        PribezaHelpers.NormalizeRenderer(rendo);

        rendo.sharedMaterials = obj.Materials;
        objMesh.GetOrAddComponent<MeshFilter>().sharedMesh = obj.Mesh;

        // The trigger radius is taken from the rendered mesh: half its world-space width. For a
        // mesh 1 unit wide this gives a radius of 0.5.
        collido = transform.GetOrAddComponent<CircleCollider2D>();
        collido.isTrigger = true;
        ((CircleCollider2D) collido).radius = rendo.bounds.extents.x;


        gameObject.layer = 2;
    }


    void Update()
    {
        if (!shouldHover) return;
        // The hover is skipped while the renderer is off screen, and also after a catch has
        // disabled the renderer.
        if (!rendo.isVisible) return;
        CurrentOffset = (Mathf.Sin(Time.time * hoverSpeed) + 1f) / 2f * hoverOffset;
        objTransform.localPosition = Vector2.down * CurrentOffset;
    }
}
