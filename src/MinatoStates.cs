/*
 * Collects the survivor's entity state types, from its main and intro states to the states behind
 * each skill, and registers each one through Modules.Content.AddEntityState when Init is called.
 */
using EntityStates;
using MinatoMod.Survivors.Minato.SkillStates;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoStates
    {
        // add your custom entitystates here
        
        public static void Init()
        {
            // There are thirteen types in all, and a new state class needs its own line here for
            // Init to register it.
            Modules.Content.AddEntityState(typeof(MinatoMain));
            Modules.Content.AddEntityState(typeof(MinatoPrimary));
            Modules.Content.AddEntityState(typeof(KunaiBlow));
            Modules.Content.AddEntityState(typeof(AirKunai));
            Modules.Content.AddEntityState(typeof(KunaiDive));
            Modules.Content.AddEntityState(typeof(RasenganForm));
            Modules.Content.AddEntityState(typeof(RasenganDash));
            Modules.Content.AddEntityState(typeof(RasenganStrike));
            Modules.Content.AddEntityState(typeof(HiraishinCast));
            Modules.Content.AddEntityState(typeof(KunaiThrow));
            Modules.Content.AddEntityState(typeof(HiraishinJump));
            Modules.Content.AddEntityState(typeof(SenkoChain));
            Modules.Content.AddEntityState(typeof(MinatoIntro));
        }
    }
}
