using UnityEngine;

namespace MinatoMod.Modules
{
    internal static class Materials
    {
        // The game's standard shader reads its glow from these two properties.
        internal static void SetEmission(Material material, float emission, Color emissionColor)
        {
            material.SetFloat("_EmPower", emission);
            material.SetColor("_EmColor", emissionColor);
        }
    }
}
