/*
 * What one SlotManager.Save does, in the order the constructor takes them: write the global file,
 * write the current slot's file, then what to copy into the slot first (the Piku's position, the
 * active scene as the last scene, the main story segment, the inventory, the persistent scene
 * objects) and whether to store the current settings in the global slot.
 */
using System;

[Serializable]
public class SavingParameters
{
	public bool Global;
	public bool CurrentSlot;
	public bool PikuPosition;
	public bool LastScene;
	public bool MainStory;
	public bool Inventory;
	public bool Objects;
	public bool Settings;

	public SavingParameters()
	{
	}

	public SavingParameters(bool global, bool currentSlot, bool pikuPosition, bool lastScene, bool mainStory, bool inventory, bool objects, bool settings)
	{
		Global = global;
		CurrentSlot = currentSlot;
		PikuPosition = pikuPosition;
		LastScene = lastScene;
		MainStory = mainStory;
		Inventory = inventory;
		Objects = objects;
		Settings = settings;
	}
}
