// Stand-in for MonoMod's hook on RoR2.HealthComponent.TakeDamageProcess: the last hook added runs first, each calling orig.
namespace On.RoR2
{
    public static partial class HealthComponent
    {
        public static event hook_TakeDamageProcess TakeDamageProcess;

        public delegate void hook_TakeDamageProcess(orig_TakeDamageProcess orig, global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);
        public delegate void orig_TakeDamageProcess(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo);

        internal static void Run(global::RoR2.HealthComponent self, global::RoR2.DamageInfo damageInfo, orig_TakeDamageProcess original)
        {
            orig_TakeDamageProcess call = original;
            // Rebuilt on each call from the hooks attached then; MonoMod instead detours when each
            // hook is added.
            foreach (hook_TakeDamageProcess hook in TakeDamageProcess?.GetInvocationList() ?? new System.Delegate[0])
            {
                orig_TakeDamageProcess next = call;
                call = (s, d) => hook(next, s, d);
            }
            call(self, damageInfo);
        }
    }
}
