using RoR2;
using UnityEngine;

namespace MinatoMod.Forms
{
    public class FormController : MonoBehaviour
    {
        public static void Register(FormDefinition definition) { throw null; }
        public static FormDefinition DefinitionOf(CharacterBody body) { throw null; }
        public static bool Shown(CharacterBody body) { throw null; }
        public static void ShowNow(GameObject bodyObject, bool shown) { throw null; }
        public static void ServerEnter(CharacterBody body) { throw null; }
        public static void ServerExit(CharacterBody body) { throw null; }
    }
}
