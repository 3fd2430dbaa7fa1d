// Stand-in for the Standard Assets' BloomOptimized image effect (not the real one): nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BloomOptimized : MonoBehaviour
    {
        public float threshold, intensity;
    }
}
