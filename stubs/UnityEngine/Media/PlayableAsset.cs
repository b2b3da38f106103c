// Stand-in for UnityEngine.Playables.PlayableAsset: an asset with a duration (infinite by default, as in Unity;
// settable so a host or test can give timelines their length) that makes a Playable.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration { get; set; } = double.PositiveInfinity;

        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
