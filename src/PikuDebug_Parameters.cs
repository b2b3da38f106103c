/*
 * Serves as an editor-made debug asset in which most groups pair a useDebug toggle with override
 * values. The groups cover object and hat inventories with their databases, the coin count, the
 * main story index, side quests in progress or completed, and typed persistence entries. Other
 * toggles and colors drive camera gizmos and forcing the last opened scene. The hasDebug flags at
 * the bottom are not serialized, so they start false and are not written back to the asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PikuDebug_ParamsObj", menuName = "Debug/Create params")]
public class PikuDebug_Parameters : ScriptableObject
{
    public bool syncSaveToSteam;

    public bool TeleportPikuOnStart;

    public bool ObjInventory_useDebug;
    public List<Inventory_Object> ObjInventory= new List<Inventory_Object>();
    public InventoryDatabase ObjDatabase; 

    public bool HatInventory_useDebug;
    public List<HatSO> HatInventory = new List<HatSO>();
    public HatsDatabase HatsDatabase;

    public bool Coins_useDebug;
    public int CoinsCount;

    public bool MainStory_useDebug;
    public int MainStory_index;
    public MainStory_SO Mainstory_Obj;

    public bool PersistenceData_useDebug;
    public List<PikuDebug_Data> PersistenceData_List;


    /// <summary>
    /// One named persistence override; DataType decides which of DataBool or DataInt carries its
    /// value.
    /// </summary>
    [Serializable]
    public class PikuDebug_Data
    {
        public enum DataTypeEnum
        {
            BOOL=0,INT,
        }

        public DataTypeEnum DataType;
        public string DataName;

        /// <summary>
        /// Odin's ShowIf hides this field in the inspector unless DataType is BOOL; the INT field
        /// below works the same way.
        /// </summary>
        [Sirenix.OdinInspector.ShowIf("DataType", DataTypeEnum.BOOL)]
        public bool DataBool;

        [Sirenix.OdinInspector.ShowIf("DataType", DataTypeEnum.INT)]
        public int DataInt;
    }

    public bool SideQuests_useDebug;
    public List<Pikuniku.Quest.Quest> SideQuests_InProgress = new List<Pikuniku.Quest.Quest>();
    public List<Pikuniku.Quest.Quest> SideQuests_Completed = new List<Pikuniku.Quest.Quest>();

    public bool Debug_CamBounds;
    public  bool Debug_CamBounds_DrawRect;
    public Color Debug_CamBoundsRectColor= new Color (1f,1f,1f,0.2f);

    public bool Debug_CamPosInfluence;
    public Color Debug_CamPosColor1=new Color(1,0,0,0.25f);
    public Color Debug_CamPosColor2 = new Color(0, 1, 0, 0.25f);

    public bool Debug_ForceLastOpenedScene;
    public SceneSO Debug_LastOpenedScene;

    public SavingParameters runtime_saveParameters;

    [NonSerialized] public bool hasDebug_MainStory;
    [NonSerialized] public bool hasDebug_ObjInventory;
    [NonSerialized] public bool hasDebug_HatInventory;
    [NonSerialized] public bool hasDebug_Money;
    [NonSerialized] public bool hasDebug_SideQuests;
    [NonSerialized] public bool hasDebug_PikuPos;
    [NonSerialized] public bool hasDebug_LastOpenedScene;
    [NonSerialized] public bool hasDebug_PersistenceData;
}
