using BepInEx;
using MinatoMod.Survivors.Minato;
using RoR2.ContentManagement;

namespace MinatoMod
{
    [BepInDependency("com.bepis.r2api")]
    [BepInPlugin(MODUID, MODNAME, MODVERSION)]
    public class MinatoPlugin : BaseUnityPlugin
    {
        public const string MODUID = "com.MinatoMod.Minato";
        public const string MODNAME = "MinatoMod";
        public const string MODVERSION = "1.0.0";

        private void Awake()
        {
            Log.Init(Logger);
            Modules.Config.MyConfig = Config;

            // The game asks for content packs when it loads content, after every plugin has woken.
            ContentManager.collectContentPackProviders += add => add(new Modules.ContentPacks());

            new MinatoSurvivor().Initialize();
        }
    }
}
