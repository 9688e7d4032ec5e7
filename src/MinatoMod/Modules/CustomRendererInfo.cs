/*
 * Holds one renderer's settings: a child name, a material and two flags.
 */
using UnityEngine;

namespace MinatoMod.Modules
{
    public class CustomRendererInfo
    {
        public string childName;

        public Material material;

        public bool ignoreOverlays;

        public bool dontHotpoo;
    }
}
