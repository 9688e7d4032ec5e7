using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Materials
    {
        internal static void SetEmission(Material material, float emission, Color emissionColor) { throw null; }
    }
}
