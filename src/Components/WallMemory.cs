using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.Components
{
    // The direction into the wall last remembered for this body.
    public class WallMemory : MonoBehaviour
    {
        /// <summary>
        /// Never cleared here; it holds whatever direction was written last.
        /// </summary>
        public Vector3 wallInto;

        public static WallMemory Get(GameObject body)
        {
            // Returns the existing component so a body never gets two.
            WallMemory memory = body.GetComponent<WallMemory>();
            return memory ? memory : body.AddComponent<WallMemory>();
        }
    }
}
