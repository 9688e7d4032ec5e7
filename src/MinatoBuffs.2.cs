using MinatoMod.Modules;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoBuffs
    {
        public static BuffDef slowedBuff;
        public static BuffDef markBuff;
        public static BuffDef flashBuff;

        /// <summary>
        /// All three buffs share the gold tint. The slowed buff has no icon and is hidden, so it
        /// never appears in the buff bar.
        /// </summary>
        public static void Init(AssetBundle assetBundle)
        {
            Color gold = new Color(1f, 0.85f, 0.35f);
            slowedBuff = Content.CreateAndAddBuff("MinatoSlowed", null, gold, false, false);
            slowedBuff.isHidden = true;
            // Status markers key off this buff; see MinatoAssets.CreateBodyVisuals.
            markBuff = Content.CreateAndAddBuff(
                "MinatoHiraishinMark",
                assetBundle.LoadAsset<Sprite>("texMinatoMarkBuffIcon"),
                gold,
                true,
                true);
            flashBuff = Content.CreateAndAddBuff(
                "MinatoYellowFlash",
                assetBundle.LoadAsset<Sprite>("texMinatoFlashBuffIcon"),
                gold,
                false,
                false);
        }
    }
}
