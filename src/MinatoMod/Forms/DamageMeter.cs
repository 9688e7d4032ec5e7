using System;
using RoR2;

namespace MinatoMod.Forms
{
    public static class DamageMeter
    {
        public static Func<DamageInfo, string> tag;
        public static Func<string> stageNote;
        public static void Init(string label, Func<CharacterBody, bool> tracks) { throw null; }
    }
}
