// Stand-in for MonoMod's hook events on RoR2.UI.HUD: the hooks wrap the original, the last added outermost.
namespace On.RoR2.UI
{
    public static partial class HUD
    {
        public static event hook_Awake Awake;
        public delegate void orig_Awake(global::RoR2.UI.HUD self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.UI.HUD self);

        internal static void Run(orig_Awake orig, global::RoR2.UI.HUD self)
        {
            if (Awake != null) foreach (hook_Awake hook in Awake.GetInvocationList()) { var inner = orig; orig = s => hook(inner, s); }
            orig(self);
        }
    }
}
