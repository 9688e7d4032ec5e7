using System;
using RoR2;

namespace MinatoMod.Forms
{
    public static class HitStop
    {
        public static void Init(Func<CharacterBody, bool> applies) { throw null; }
    }
}
