/*
 * Timeline clip asset whose playable is a plain Playable with no behaviour.
 */
using UnityEngine.Playables;
using UnityEngine;
[System.Serializable]
public class RhythmSongClip : PlayableAsset
{
    public override Playable CreatePlayable(PlayableGraph graph, GameObject go)
    {
        return Playable.Create(graph);
    }

}
