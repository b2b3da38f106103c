using System.IO;
using Pikuniku.Persistence;
using Xunit;

public class SavingSlotTests : SaveTest
{
    // A value set and saved in one run is read back after the slot is reloaded; a deleted slot starts empty.
    [Fact]
    public void SavedValueSurvivesReloadAndDeletedSlotStartsEmpty()
    {
        var slots = Slots(2);
        DataManager.Set("Credit", 7);
        slots.currentSlot.LastScene = "Village";
        DataManager.SetPuzzle(3, true);
        slots.Save(new SavingParameters { CurrentSlot = true });
        Assert.True(File.Exists(Path.Combine(UnityEngine.Application.persistentDataPath, "slot2.json")));

        DataManager.Set("Credit", 99);
        slots.LoadSlot(2);
        Assert.Equal(7, DataManager.Get("Credit", 0));
        Assert.Equal("Village", GameManager.CurrentSlot.LastScene);
        Assert.True(DataManager.GetPuzzle(3));
        Assert.False(DataManager.GetPuzzle(4));

        GameManager.CurrentSlot.Delete();
        slots.LoadSlot(2);
        Assert.Equal(0, DataManager.Get("Credit", 0));
        Assert.Equal(-1, GameManager.CurrentSlot.MainStoryIndex);
        Assert.Equal(string.Empty, GameManager.CurrentSlot.LastScene);
    }

    // Settings go to the global slot only when asked, and a trophy once seen is not set back to collected.
    [Fact]
    public void SettingsAndTrophyStatesFollowTheirRules()
    {
        var slots = Slots(0);
        Settings.S.Volume_Music = 0.25f;
        slots.Save(new SavingParameters { Settings = false, Global = true });
        slots.LoadSlot(0);
        Assert.Equal(1f, Settings.S.Volume_Music);

        Settings.S.Volume_Music = 0.25f;
        slots.Save(new SavingParameters { Settings = true, Global = true });
        slots.LoadSlot(0);
        Assert.Equal(0.25f, Settings.S.Volume_Music);

        DataManager.CollectTrophy("cup");
        Assert.Equal(TrophyState.Collected, DataManager.GetTrophyState("cup"));
        DataManager.SeeTrophy("cup");
        DataManager.CollectTrophy("cup");
        Assert.Equal(TrophyState.CollectedAndSeen, DataManager.GetTrophyState("cup"));
    }
}
