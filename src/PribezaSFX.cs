/*
 * Describes a sound effect with a clip, a volume and an optional random pitch, and groups several
 * of them in an asset that converts implicitly to one SFX. The conversion returns the single clip,
 * or steps through clips in a loop when ShouldPlayInOrder is set, or else picks one at random. A
 * missing asset or an empty Clips array gives null.
 */
using UnityEngine;

[System.Serializable]
public class SFX
{
    public SFX(AudioClip clip, bool randomPitch, Vector2 pitchRange, float volume)
    {
        this.clip = clip;
        this.randomPitch = randomPitch;
        this.pitchRange = pitchRange;
        this.volume = volume;
    }

    public AudioClip clip;
    public bool randomPitch = true;
    [MinMaxSlider(0.1f, 2.5f)] public Vector2 pitchRange = new Vector2(0.9f, 1.2f);
    [Range(0f, 1f)] public float volume = 1f;

    public string Name
    {
        get => (clip != null) ? clip.name : "NOT ASSIGNED";
    }
    
    public float GetPitch()
    {
        if (!randomPitch) return 1f;
        
        // The float overload of Random.Range includes both ends, so either bound of pitchRange can
        // come back.
        return Random.Range(pitchRange.x, pitchRange.y);
    }
}

[CreateAssetMenu(fileName = "SFX", menuName = "Audio/SFX", order = 1)]
[System.Serializable]
public class SFX_Object : ScriptableObject
{
    public SFX[] Clips;
    [Space] public bool ShouldPlayInOrder = false;
    private bool alreadyDebug = false;
    private int currentStep = -1;

    public static implicit operator SFX(SFX_Object SFX_Obj)
    {
        if (SFX_Obj && SFX_Obj.Clips.Length > 0)
        {
            if (SFX_Obj.Clips.Length == 1)
            {
                return SFX_Obj.Clips[0];
            }
            
            if (SFX_Obj.ShouldPlayInOrder)
            {
                // currentStep starts at -1, so the first conversion plays clip 0; with three clips
                // the order is 0, 1, 2, 0.
                SFX_Obj.currentStep++;
                if (SFX_Obj.currentStep >= SFX_Obj.Clips.Length) SFX_Obj.currentStep = 0;
                return SFX_Obj.Clips[SFX_Obj.currentStep];
            }
            
            return SFX_Obj.Clips[UnityEngine.Random.Range(0, SFX_Obj.Clips.Length)];
        }

        return null;
    }
}
