/*
 * Keeps the player's saved objects and hats, shows them in a grid menu and plays the popup that
 * appears when something is picked up. Awake registers with a global persistent block, loads it
 * and builds ID-to-asset dictionaries from the two databases. Start loads the coins, forces the
 * null hat into hat slot 0, fills the UI compartments and puts the saved hat back on Piku. Update
 * opens the menu on a menu-switch press and keeps it open only while one of those buttons is held,
 * moving the selection with the stick. Closing equips the selected hat or hands the selected
 * object to GiveObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pikuniku.Persistence;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using TMPro;

public class InventoryManager : PersistentMonoBehaviour<InventoryManager, PersistentAttributes>
{
    /* GENERIC */
    public static InventoryManager S;
    public PersistentBlock Block;
    public static DialSO TextDatabase;

    /* INPUT IDS */
    const int Action_UI_Interact = 1;
    const int Action_UI_Cancel = 3;
    const int Action_Dismiss_A = 5;
    const int Action_Dismiss_B = 4;
    const int Action_UI_MenuSwitch = 21;
    const int Action_UI_MenuSwitch_1 = 27;
    const int Action_UI_MenuSwitch_2 = 26;
    const int Axis_MoveH = 0;
    const int Axis_MoveV = 33;

    /* OBJECTS */
    [Space]
    [Header("Objects")]
    public InventoryDatabase ObjectsDatabase;
    public Inventory_Object NullObj;
    /// <summary>
    /// Saved stacks, one per object ID; list order is display order, so entry i fills object
    /// compartment i.
    /// </summary>
    [Persistent] public List<ObjectInInventory> ObjectInventory = new List<ObjectInInventory>();

    /* HATS */
    [Space]
    [Header("Hats")]
    public HatsDatabase HatsDatabase;
    public HatSO NullHat;
    /// <summary>
    /// Saved owned hat IDs. Start makes entry 0 the null hat, so hat slot 0 means no hat and real
    /// hats begin at index 1.
    /// </summary>
    [Persistent] public List<int> HatInventory = new List<int> { -1 };
    /// <summary>
    /// Filled by MakeDictionaries; looking up a saved ID that is missing from its database throws
    /// KeyNotFoundException.
    /// </summary>
    public Dictionary<int, HatSO> HatDico = new Dictionary<int, HatSO>();
    public Dictionary<int, Inventory_Object> ObjectDico = new Dictionary<int, Inventory_Object>();

    public Dictionary<string, ObjectCatch> ObjectsInScene = new Dictionary<string, ObjectCatch>();
    public HatPool hatPool;

    /* UI */
    [Space]
    [Header("UI")]
    public InventoryType CurrentInventory;
    /// <summary>
    /// Flat compartment index, row * ColCount + column, used by both grids.
    /// </summary>
    public int CurrentSelectionIndex = 0;
    public bool CanSwitchType = true;
    /// <summary>
    /// SetSelected indexes the compartment arrays directly, so each must hold at least ColCount *
    /// RowCount entries.
    /// </summary>
    public int ColCount = 4;
    public int RowCount = 3;
    [Space]
    public UI_InventoryWindow inventoryWindow;
    public SFX_Object SFX_OnSelection, SFX_OnGetSomething_Normal,SFX_OnGetSomething_FromShop;
    [Space]
    public float inputDelay_duration = 0.3f;
    /// <summary>
    /// Time.time before which stick input is ignored; it is reset to 0 whenever the stick is
    /// centered, so a fresh push acts at once.
    /// </summary>
    float inputDelay_nextAvailable;

    /* CREDIT */
    [Space]
    public CoinsManager Coins;

    // OTHER
    [Space]
    public Inventory_GiveObject GiveObject;
    public bool ForceOpen;

    [Space]
    [Header("ObjectAnim")]
    public RectTransform Anim_Wrapper;
    public RectTransform Anim_ObjectRect;
    public MeshRenderer Anim_meshRenderer;
    public MeshFilter Anim_meshFilter;
    public TextMeshProUGUI Anim_ObjDescription;
    public RectTransform Anim_ObjDescriptionRect;
    public TextFX_Wave Anim_TextFX;
    public AutoText_UI Anim_AutoText;
    public SimpleAudioSource Anim_AudioSource;

    /// <summary>
    /// True for the whole pickup popup, until one frame after OpenedMenu is released.
    /// </summary>
    [HideInInspector] public bool isAddingObject;

    #region OBJECT STRUCTURE

    /// <summary>
    /// One stack: an object ID plus the world name of each copy picked up, so Count.Count is the
    /// quantity.
    /// </summary>
    [System.Serializable]
    public class ObjectInInventory
    {
        public int ID;
        public List<string> Count = new List<string>();

        public ObjectInInventory(Inventory_Object Object, string WorldName)
        {
            ID = Object.UniqueID;
            Count.Add(WorldName);
        }
        public ObjectInInventory(int ID, string WorldName)
        {
            this.ID = ID;
            Count.Add(WorldName);
        }

        public void Add(string WorldName)
        {
            Count.Add(WorldName);
        }

        /// <summary>
        /// Pops the most recently added world name. On an empty list the index is -1 and the List
        /// indexer throws.
        /// </summary>
        public string Remove()
        {
            string u = Count[Count.Count - 1];
            Count.RemoveAt(Count.Count - 1);
            return u;
        }

        public override string ToString()
        {
            System.Text.StringBuilder b = new System.Text.StringBuilder();
            b.Append("[Object ID: '" + ID + "'] => {");
            foreach (string wo in Count) b.AppendLine("'" + wo + "'|");
            b.Append("}");
            return b.ToString();
        }

    }

    #endregion

    bool HorizontalDown;
    bool VerticalDown;

    [ReadOnly] public bool isOpen = false;
    public Vector2 CurrentCoordinates = new Vector2(0, 0);
    /// <summary>
    /// Dead zone: raw axis values within ±0.3 count as centered.
    /// </summary>
    float axisSensitivity = 0.3f;

    public bool CheckCurrentHat(HatSO hatToCheck)
    {
        return hatPool.CheckCurrentHat(hatToCheck);
    }

    #region SAVE SYSTEM

    /// <summary>
    /// Coins default to 0 when their DataManager keys are absent; the coins manager is refreshed
    /// after both are read.
    /// </summary>
    public void Load()
    {
        Block.Load();
        Coins.CurrentCredit = DataManager.Get<int>("Credit", 0);
        Coins.CollectedCount = DataManager.Get<int>("CollectedCoins", 0);
        Coins.UpdateManager();
    }

    public void Save()
    {
        Block.Save();
        DataManager.Set("CollectedCoins", Coins.CollectedCount);
        DataManager.Set("Credit", Coins.CurrentCredit);
    }

    /// <summary>
    /// Only the in-memory lists are emptied, without saving the block; the hat list also loses its
    /// null hat until Start reinserts it.
    /// </summary>
    public void Delete()
    {
        ObjectInventory.Clear();
        HatInventory.Clear();
        DataManager.Remove("Credit");
        DataManager.Remove("CollectedCoins");
    }

    #endregion

    public void Awake()
    {
        S = this;
        // Registered and then loaded, so the saved lists are in place before MakeDictionaries and
        // Start use them.
        Block = SlotManager.S.InstantiatePersistentBlock(Slot.Global, "Inventory", true);
        Block.Register(this);
        Block.Load();
        MakeDictionaries();
    }

    public void MakeDictionaries()
    {
        ObjectDico.Clear();
        HatDico.Clear();
        // Dictionary.Add throws ArgumentException if two database entries share a UniqueID.
        for (int i = 0; i < ObjectsDatabase.Objects.Length; i++) ObjectDico.Add(ObjectsDatabase.Objects[i].UniqueID, ObjectsDatabase.Objects[i]);
        for (int i = 0; i < HatsDatabase.hats.Length; i++) HatDico.Add(HatsDatabase.hats[i].UniqueID, HatsDatabase.hats[i]);

    }

    public void Start()
    {
        // In co-op scenes the component disables itself, so Update never runs and the coins are
        // not loaded.
        if (LevelSpecific.S.SceneType == PlayMode.COOP) { enabled = false; return;}

        Load();
        DebugCheck();

        // Keeps slot 0 as the null hat: an empty list gets it appended, and a list whose first ID
        // differs gets it inserted, shifting every owned hat up one slot.
        if (HatInventory.Count == 0) HatInventory.Add(NullHat.UniqueID);
        if (HatInventory[0] != NullHat.UniqueID) HatInventory.Insert(0, NullHat.UniqueID);

        SetupAllCompartments();
        // Must follow the list fix-up, because it checks HatDico and HatInventory before
        // equipping.
        PutHatOnLoading(LevelSpecific.S.Piku);
    }

    void DebugCheck()
    {
    }

    /// <summary>
    /// The object is added only after the player dismisses the popup, so if the coroutine stops
    /// early nothing is added. OpenedMenu stays raised for the whole popup, which keeps
    /// CheckForOpen from opening the menu.
    /// </summary>
    public IEnumerator _AddObjectWithAnimation(Inventory_Object ObjectToAdd, string WorldName, bool hasBeenBought = false)
    {
        isAddingObject = true;

        SetupAnimObj(ObjectToAdd);

        GameManager.OpenedMenu++;

        Anim_TextFX.enabled = true;

        float openDuration = 1f;
        float closeDuration = 0.5f;

        GameManager.SoundSystem.PlayUI_SFX(hasBeenBought ?  SFX_OnGetSomething_FromShop : SFX_OnGetSomething_Normal);

        // Grows the popup from 0 to 1 over one second with an ease-out quart. The loop exits just
        // short of full scale, which is why the scale is set to exactly one afterwards.
        for (float i = 0; i < openDuration; i += Time.deltaTime)
        {
            Anim_Wrapper.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, EasingFunction.EaseOutQuart(0, 1, i / openDuration));
            yield return null;
        }
        Anim_Wrapper.localScale = Vector3.one;

        if (ObjectToAdd.SFX_OnGet)
        {
            Anim_AudioSource.AS.clip = ObjectToAdd.SFX_OnGet;
            Anim_AudioSource.Play();
        }


        // Nothing can dismiss the popup before this pause ends, because the button checks below
        // only start afterwards.
        yield return Yields.WaitForASec;

        // Waits for any of five actions. GetButtonDown is true only on the frame of a press, so a
        // button held since earlier does not count.
        while (!GameManager.players(0).GetButtonDown(Action_UI_Interact) 
            && !GameManager.players(0).GetButtonDown(Action_UI_Cancel)
            && !GameManager.players(0).GetButtonDown(Action_Dismiss_A)
            && !GameManager.players(0).GetButtonDown(Action_Dismiss_B)
            && !GameManager.players(0).GetButtonDown(Action_UI_MenuSwitch))
            yield return null;

        Object_Add(ObjectToAdd, WorldName);

        for (float i = 0; i < closeDuration; i += Time.deltaTime)
        {
            Anim_Wrapper.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, EasingFunction.EaseInCubic(0, 1, i / closeDuration));
            yield return null;
        }
        Anim_Wrapper.localScale = Vector3.zero;

        Anim_TextFX.enabled = false;

        GameManager.OpenedMenu--;
        // isAddingObject stays true for one more frame after OpenedMenu is released.
        yield return null;
        isAddingObject = false;
    }

    /// <summary>
    /// Same sequence as _AddObjectWithAnimation. Hat_Add ignores a hat that is already owned, so
    /// the popup still plays for a duplicate.
    /// </summary>
    public IEnumerator _AddHatWithAnimation(HatSO ObjectToAdd, bool hasBeenBought = false)
    {
        isAddingObject = true;

        SetupAnimHat(ObjectToAdd);

        GameManager.OpenedMenu++;

        Anim_TextFX.enabled = true;

        float openDuration = 1f;
        float closeDuration = 0.5f;

        GameManager.SoundSystem.PlayUI_SFX(hasBeenBought ? SFX_OnGetSomething_FromShop : SFX_OnGetSomething_Normal);

        for (float i = 0; i < openDuration; i += Time.deltaTime)
        {
            Anim_Wrapper.localScale = Vector3.Lerp(Vector3.zero, Vector3.one, EasingFunction.EaseOutQuart(0, 1, i / openDuration));
            yield return null;
        }
        Anim_Wrapper.localScale = Vector3.one;


        if (ObjectToAdd.SFX_OnGet)
        {
            Anim_AudioSource.AS.clip = ObjectToAdd.SFX_OnGet;
            Anim_AudioSource.Play();
        }


        yield return Yields.WaitForASec;


        while (!GameManager.players(0).GetButtonDown(Action_UI_Interact) 
            && !GameManager.players(0).GetButtonDown(Action_UI_Cancel)
            && !GameManager.players(0).GetButtonDown(Action_Dismiss_A)
            && !GameManager.players(0).GetButtonDown(Action_Dismiss_B)
            && !GameManager.players(0).GetButtonDown(Action_UI_MenuSwitch))
            yield return null;

        Hat_Add(ObjectToAdd);

        for (float i = 0; i < closeDuration; i += Time.deltaTime)
        {
            Anim_Wrapper.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, EasingFunction.EaseInCubic(0, 1, i / closeDuration));
            yield return null;
        }
        Anim_Wrapper.localScale = Vector3.zero;

        Anim_TextFX.enabled = false;

        GameManager.OpenedMenu--;
        yield return null;
        isAddingObject = false;
    }

    public void SetupAnimObj(Inventory_Object obj)
    {
        Anim_meshFilter.sharedMesh = obj.Mesh;
        Anim_meshRenderer.sharedMaterials = obj.Materials;
        Anim_ObjectRect.anchoredPosition = obj.InventoryOffset;
        Anim_ObjectRect.localScale = obj.InventoryScale;
        Anim_ObjectRect.localEulerAngles = obj.InventoryRotation;

        Anim_AutoText.SetTextID(obj.Name_Singular);
    }

    public void SetupAnimHat(HatSO obj)
    {
        Anim_meshFilter.sharedMesh = obj.Mesh;
        Anim_meshRenderer.sharedMaterials = obj.Materials;
        Anim_ObjectRect.anchoredPosition = obj.InventoryOffset;
        Anim_ObjectRect.localScale = obj.InventoryScale;
        Anim_ObjectRect.localEulerAngles = obj.InventoryRotation;
        Anim_AutoText.SetTextID(obj.nameID);
    }

    /// <summary>
    /// Stacks by UniqueID: a matching stack gets WorldName appended; otherwise a new stack is added
    /// at the end and fills the next free compartment. Passing SetupComp false skips the UI
    /// refresh.
    /// </summary>
    public void Object_Add(Inventory_Object ObjectToAdd, string WorldName, bool SetupComp = true)
    {
        for (int i = 0; i < ObjectInventory.Count; i++)
        {
            if (ObjectInventory[i].ID == ObjectToAdd.UniqueID)
            {
                ObjectInventory[i].Add(WorldName);
                if (SetupComp) Setup_ObjComp();
                return;
            }
        }
        ObjectInventory.Add(new ObjectInInventory(ObjectToAdd, WorldName));
        if (SetupComp) Setup_ObjComp();
    }

    /// <summary>
    /// Equips the hat saved in the current slot, but only if it is not -1, is found in HatDico and
    /// is owned. PutHat receives false here and true from OnClose.
    /// </summary>
    public void PutHatOnLoading(Piku piku)
    {
        if (GameManager.CurrentSlot.CurrentHat == -1) return;
        HatSO hatWeWant;
        if (!HatDico.TryGetValue(GameManager.CurrentSlot.CurrentHat, out hatWeWant)) return;
        if (!Hat_AlreadyInInventory(hatWeWant)) return;
        hatPool.PutHat(hatWeWant, piku, false);
    }

    /// <summary>
    /// Retire l'objet spécifié de l'inventaire.
    /// </summary>
    /// <param name="ObjectToRemove"></param>
    /// <returns>le nom du label qui a été retiré</returns>
    public string Object_Remove(Inventory_Object ObjectToRemove)
    {
        // Pops one copy from the first stack with this ID and removes the stack at zero, which
        // shifts later stacks down one compartment. If that stack was selected, the selection
        // resets to 0. With no match, a message string is returned instead of a world name.
        for (int i = 0; i < ObjectInventory.Count; i++)
        {
            if (ObjectInventory[i].ID == ObjectToRemove.UniqueID)
            {
                string a = ObjectInventory[i].Remove();
                if (ObjectInventory[i].Count.Count == 0) ObjectInventory.RemoveAt(i);
                if (CurrentSelectionIndex == i) CurrentSelectionIndex = 0;
                Setup_ObjComp();
                return a;
            }
        }
        return ("Couldn't find any " + ObjectToRemove.name + " in the inventory!");
    }

    /// <summary>
    /// True when a stack of this ID holds at least Count copies. A Count of 0 or less is true for
    /// any existing stack, but an empty inventory always returns false.
    /// </summary>
    public bool Object_CheckForTypePossession(Inventory_Object ObjectToCheck, int Count = 1)
    {
        if (ObjectInventory.Count == 0) return false;

        for (int i = 0; i < ObjectInventory.Count; i++)
        {
            if (ObjectInventory[i].ID == ObjectToCheck.UniqueID)
            {
                if (ObjectInventory[i].Count.Count >= Count) return true;
            }

        }
        return false;
    }

    /// <summary>
    /// Matches an exact world name inside the object's stack: a stack with 'A' and 'B' gives true
    /// for 'B' and false for 'C'.
    /// </summary>
    public bool Object_AlreadyInInventory(Inventory_Object objType,string worldName)
    {
        for(int i = 0; i < ObjectInventory.Count; i++)
        {
            if (ObjectInventory[i].ID == objType.UniqueID)
            {
                for(int a = 0; a < ObjectInventory[i].Count.Count; a++)
                {
                    if (ObjectInventory[i].Count[a].Equals(worldName)) return true;
                }
            }
        }

        return false;
    }

    public bool Hat_AlreadyInInventory(HatSO hatToCheck)
    {
        for (int i = 0; i < HatInventory.Count; i++)
        {
            if (HatInventory[i] == hatToCheck.UniqueID)
            {
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Hats do not stack: an ID that is already present is logged and ignored. A new hat goes at
    /// the end, after the null hat.
    /// </summary>
    public void Hat_Add(HatSO ObjectToAdd, bool SetupComp = true)
    {
        for (int i = 0; i < HatInventory.Count; i++)
        {
            if (HatInventory[i] == ObjectToAdd.UniqueID)
            {
                Debug.Log("Already have " + ObjectToAdd.name + " in the hats inventory!");
                return;
            }

        }
        HatInventory.Add(ObjectToAdd.UniqueID);
        if (SetupComp) Setup_HatsComp();
    }

    /// <summary>
    /// Always opens on compartment 0. The OpenedMenu increment pairs with the decrement in Close.
    /// </summary>
    public void Launch(InventoryType InvType)
    {
        isOpen = true;
        CurrentInventory = InvType;
        inventoryWindow.Open(InvType);
        CurrentCoordinates = Vector2.zero;
        SetSelected(0);
        Coins.Open();

        GameManager.OpenedMenu++;
    }

    public void Close()
    {
        isOpen = false;

        inventoryWindow.Close();
        Coins.Close();

        OnClose();

        GameManager.OpenedMenu--;
    }

    /// <summary>
    /// Acts on the selection at close. The hat grid passes the selected hat to PutHat, which is
    /// null for slot 0 or an empty compartment. Otherwise the selected object, or null, goes to
    /// GiveObject.TryFor.
    /// </summary>
    public void OnClose()
    {
        if (CurrentInventory == InventoryType.HATS)
        {
            hatPool.PutHat(GetHatAsset(CurrentSelectionIndex), LevelSpecific.S.Piku, true);
        }
        else
        {
            GiveObject.TryFor(GetObjectAsset(CurrentSelectionIndex));
        }
    }

    /// <summary>
    /// Index 0 is the null hat slot and indices past the list are empty compartments; both return
    /// null.
    /// </summary>
    public HatSO GetHatAsset(int index)
    {
        if (index == 0) return null;
        if (index >= HatInventory.Count) return null;
        return HatDico[HatInventory[index]];
    }

    public Inventory_Object GetObjectAsset(int index)
    {
        if (index >= ObjectInventory.Count) return null;
        return ObjectDico[ObjectInventory[index].ID];
    }

    /* DISPLAY SYSTEM */

    public void SetupAllCompartments()
    {
        Setup_ObjComp();
        Setup_HatsComp();
    }

    /// <summary>
    /// Compartments up to ObjectInventory.Count get an asset and a quantity, and the rest get null.
    /// Stacks beyond the compartment count are not shown, and every compartment except the selected
    /// index is deselected.
    /// </summary>
    void Setup_ObjComp()
    {
        for (int i = 0; i < inventoryWindow.Objects_Compartments.Length; i++)
        {
            if (i != CurrentSelectionIndex) inventoryWindow.Objects_Compartments[i].OnDeselected();
            if (ObjectInventory.Count <= i) inventoryWindow.Objects_Compartments[i].Setup(null);
            else inventoryWindow.Objects_Compartments[i].Setup(ObjectDico[ObjectInventory[i].ID], ObjectInventory[i].Count.Count);
        }
    }

    /// <summary>
    /// Same as Setup_ObjComp for hats, without quantities.
    /// </summary>
    void Setup_HatsComp()
    {
        for (int i = 0; i < inventoryWindow.Hats_Compartments.Length; i++)
        {
            if (i != CurrentSelectionIndex) inventoryWindow.Hats_Compartments[i].OnDeselected();
            if (HatInventory.Count <= i) inventoryWindow.Hats_Compartments[i].Setup(null);
            else inventoryWindow.Hats_Compartments[i].Setup(HatDico[HatInventory[i]]);
        }
    }

    #region INPUT
    public void Update()
    {
        if (!isOpen)
        {
            CheckForOpen();
        }
        else
        {
            var x = GameManager.players(0).GetAxisRaw(Axis_MoveH);
            var y = GameManager.players(0).GetAxisRaw(Axis_MoveV);
            HorizontalDown = x > axisSensitivity || x < -axisSensitivity;
            VerticalDown = y > axisSensitivity || y < -axisSensitivity;

            if (!HorizontalDown && !VerticalDown) inputDelay_nextAvailable = 0;

            // While the stick stays held, SetSelected pushes this time inputDelay_duration ahead,
            // so a held direction repeats every 0.3 s by default.
            if (Time.time >= inputDelay_nextAvailable)
            {
                // Each Process call returns 1 when it moved, so a positive sum means either axis
                // moved. With ColCount 4, coordinates (2, 1) give index 1 * 4 + 2 = 6.
                int AnyGoodInput = ProcessHorizontal(HorizontalDown ? MathHelpers.Sign(x) : 0) + ProcessVertical(VerticalDown ? MathHelpers.Sign(y) : 0);
                if (AnyGoodInput > 0) SetSelected((int)CurrentCoordinates.y * ColCount + (int)CurrentCoordinates.x);
            }

            // Closes the menu as soon as neither menu-switch button is held, unless ForceOpen is
            // set, or whenever Piku leaves player-input control.
            if ((!ForceOpen && !GameManager.players(0).GetButton(Action_UI_MenuSwitch_1) && !GameManager.players(0).GetButton(Action_UI_MenuSwitch_2)) || LevelSpecific.S.Piku.behaviourState != NPC.behaviourEnum.PlayerInput) Close();
        }
    }

    /// <summary>
    /// Opening is refused during transitions, other menus or popups, pauses, dialogue, or when Piku
    /// is not under player input. If both buttons go down on the same frame, the hat grid wins.
    /// </summary>
    public void CheckForOpen()
    {
        if (TransitionModule.S.isPlaying) return;
        if (GameManager.OpenedMenu > 0) return;
        if (LevelSpecific.S.Piku.behaviourState != NPC.behaviourEnum.PlayerInput) return;
        if (GameManager.isPausing) return;
        if (GameManager.dialogueIsPlaying) return;
        if (GameManager.players(0).GetButtonDown(Action_UI_MenuSwitch_2))
        {
            Launch(InventoryType.HATS);
        }
        else if (GameManager.players(0).GetButtonDown(Action_UI_MenuSwitch_1))
        {
            Launch(InventoryType.OBJECTS);
        }
    }

    /// <summary>
    /// Moving past either edge wraps to the opposite column and switches to the other grid. When
    /// CanSwitchType is false, the column still wraps but the grid stays the same.
    /// </summary>
    int ProcessHorizontal(int val)
    {
        if (val == 0) return 0;

        CurrentCoordinates.x += val;

        if (CurrentCoordinates.x >= ColCount)
        {
            CurrentCoordinates.x = 0;
            SwitchInventoryType(1);
        }
        else if (CurrentCoordinates.x < 0)
        {
            CurrentCoordinates.x = ColCount - 1;
            SwitchInventoryType(-1);
        }
        return 1;
    }

    int ProcessVertical(int val)
    {
        if (val == 0) return 0;

        // Y is subtracted, so a positive vertical axis moves to a lower row number. Rows wrap
        // between 0 and RowCount - 1.
        CurrentCoordinates.y -= val;

        if (CurrentCoordinates.y >= RowCount)
        {
            CurrentCoordinates.y = 0;
        }
        else if (CurrentCoordinates.y < 0)
        {
            CurrentCoordinates.y = RowCount - 1;
        }
        return 1;
    }

    /// <summary>
    /// Last highlighted compartment, which can belong to the other grid after a switch; SetSelected
    /// deselects it first.
    /// </summary>
    UI_InventoryCompartment CurrentCompartmentSelected;

    public void SetSelected(int index)
    {
        if (CurrentCompartmentSelected != null) CurrentCompartmentSelected.OnDeselected();

        CurrentSelectionIndex = index;

        if (CurrentInventory == InventoryType.HATS)
        {
            CurrentCompartmentSelected = inventoryWindow.Hats_Compartments[CurrentSelectionIndex];
        }
        else if (CurrentInventory == InventoryType.OBJECTS)
        {
            CurrentCompartmentSelected = inventoryWindow.Objects_Compartments[CurrentSelectionIndex];
        }

        CurrentCompartmentSelected.OnSelected();

        inputDelay_nextAvailable = Time.time + inputDelay_duration;

        GameManager.SoundSystem.PlayUI_SFX(SFX_OnSelection);
    }

    /// <summary>
    /// Toggles between the two grids and keeps the coordinates, so the same cell is selected in the
    /// new grid. A nonzero direction shakes the window the opposite way.
    /// </summary>
    public void SwitchInventoryType(int direction = 0)
    {
        if (!CanSwitchType) return;

        if (CurrentInventory == InventoryType.HATS) CurrentInventory = InventoryType.OBJECTS;
        else CurrentInventory = InventoryType.HATS;

        inventoryWindow.SwitchType(CurrentInventory);
        if (direction != 0 )inventoryWindow.Shake(-direction, 5);
    }

    public enum InventoryType { HATS, OBJECTS}
    #endregion

}
