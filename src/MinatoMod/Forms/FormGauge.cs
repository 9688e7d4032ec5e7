using RoR2;
using UnityEngine;

namespace MinatoMod.Forms
{
    public class FormGauge : MonoBehaviour
    {
        public float value;
        public static FormGauge Of(CharacterBody body) { throw null; }
        public static void Add(CharacterBody body, float amount) { throw null; }
    }
}
