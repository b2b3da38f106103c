// Stand-in for UnityEngine.Playables.Playable, PlayableGraph, PlayState and DirectorWrapMode: handles only.
namespace UnityEngine.Playables
{
    public enum PlayState
    {
        Paused = 0,
        Playing = 1
    }

    public enum DirectorWrapMode
    {
        Hold = 0,
        Loop = 1,
        None = 2
    }

    public struct PlayableGraph
    {
        private bool valid;

        public static PlayableGraph Create()
        {
            PlayableGraph graph = new PlayableGraph();
            graph.valid = true;
            return graph;
        }

        /// <summary>
        /// The name is ignored in this stub; Unity gives the graph that name.
        /// </summary>
        public static PlayableGraph Create(string name)
        {
            return Create();
        }

        public bool IsValid()
        {
            return valid;
        }
    }

    public struct Playable
    {
        private PlayableGraph playableGraph;
        private int inputs;
        private bool valid;

        public static Playable Null
        {
            get { return new Playable(); }
        }

        public static Playable Create(PlayableGraph graph, int inputCount = 0)
        {
            Playable playable = new Playable();
            playable.playableGraph = graph;
            playable.inputs = inputCount;
            playable.valid = true;
            return playable;
        }

        public bool IsValid()
        {
            return valid;
        }
    }
}
