/*
 * Picks one setup event in Awake. The first CheckBlock entry whose SaveBool value equals toCheck
 * fires, is recorded in LaunchedEvent, and stops the scan. If none match,
 * DefaultInitializationEvent fires and LaunchedEvent stays -1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SaveBool_StateManager : MonoBehaviour
{
    public UnityEvent DefaultInitializationEvent;

    public List<CheckState> CheckBlock = new List<CheckState>(1);

    [System.Serializable]
    public class CheckState
    {
        public SaveBool saveBool;
        public UnityEvent Event;

        public bool toCheck = true;
    }

    [HideInInspector]
    public int LaunchedEvent = -1;

    private void Awake()
    {
        for (int i = 0; i < CheckBlock.Count; i++)
        {
            if (CheckBlock[i].saveBool.Get() == CheckBlock[i].toCheck)
            {
                CheckBlock[i].Event.Invoke();
                LaunchedEvent = i;
                return;
            }
        }
        DefaultInitializationEvent.Invoke();
    }
}
