// Stand-in for UnityEngine.Animator and AnimatorStateInfo: parameters (triggers, bools, floats, ints) are kept and
// the last Play'd state is remembered (GetCurrentAnimatorStateInfo tells it); nothing is animated.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private int stateShortHash;
        private int stateFullHash;
        private float stateTime;

        public float speed { get; set; } = 1f;

        public static int StringToHash(string name)
        {
            return (int)PngCodec.Crc32(Encoding.UTF8.GetBytes(name ?? ""));
        }

        public void SetTrigger(string name)
        {
            SetTrigger(StringToHash(name));
        }

        public void SetTrigger(int id)
        {
            // A trigger is only a true bool here and stays set until ResetTrigger, since nothing
            // consumes it the way a transition does in Unity.
            bools[id] = true;
        }

        public void ResetTrigger(string name)
        {
            ResetTrigger(StringToHash(name));
        }

        public void ResetTrigger(int id)
        {
            bools[id] = false;
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            bools[id] = value;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            bool value;
            return bools.TryGetValue(id, out value) && value;
        }

        public void SetFloat(string name, float value)
        {
            SetFloat(StringToHash(name), value);
        }

        public void SetFloat(int id, float value)
        {
            floats[id] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            float value;
            return floats.TryGetValue(id, out value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            SetInteger(StringToHash(name), value);
        }

        public void SetInteger(int id, int value)
        {
            ints[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            int value;
            return ints.TryGetValue(id, out value) ? value : 0;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // The layer is ignored, the full path always gets the Base Layer prefix, and the state
            // changes at once rather than on the next update as in Unity.
            stateShortHash = StringToHash(stateName);
            stateFullHash = StringToHash("Base Layer." + stateName);
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // Given one hash, both hashes take it, so fullPathHash reports the passed hash as it
            // is.
            stateShortHash = stateNameHash;
            stateFullHash = stateNameHash;
            stateTime = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        public void Update(float deltaTime)
        {
            stateTime += deltaTime * speed;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(stateShortHash, stateFullHash);
        }
    }

    public struct AnimatorStateInfo
    {
        public int shortNameHash { get; }
        public int fullPathHash { get; }

        public AnimatorStateInfo(int shortNameHash, int fullPathHash)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
        }
    }
}
