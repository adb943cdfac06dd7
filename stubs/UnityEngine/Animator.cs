// Stand-in for the Unity engine's Animator: there are no animation clips here, so playing a state shows nothing.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>No recording is ever made, so both recorder times are -1.</summary>
        public float playbackTime { get { return -1f; } }
        public float recorderStopTime { get { return -1f; } }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = 17;
                foreach (char c in name)
                    hash = hash * 31 + c;
                return hash;
            }
        }

        public void Play(int stateNameHash, int layer)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }
    }
}
