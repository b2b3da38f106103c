/*
 * Registers this component with ObjectManager.S in Awake and exposes the IDoExist flag, which
 * defaults to true.
 */
using Pikuniku.Persistence;
using UnityEngine;

public class ShouldIExist : PersistentMonoBehaviour<ShouldIExist, PersistentExistence>
{
    public bool IDoExist = true;

    private void Awake()
    {
        ObjectManager.S.Register(this);
    }

}
