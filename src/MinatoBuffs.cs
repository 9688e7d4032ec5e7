/*
 * Creates and registers the kit's three buffs with one shared gold color and keeps the defs in
 * static fields, which other code reads later, such as the mark visual's condition.
 */
using MinatoMod.Modules;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato
{
    // The kit's buff identities. The slow is hidden from the buff bar.
    public static class MinatoBuffs
    {
        public static BuffDef slowedBuff;
        public static BuffDef markBuff;
        public static BuffDef flashBuff;

        public static void Init(AssetBundle assetBundle)
        {
            Color gold = new Color(1f, 0.85f, 0.35f);

            // This buff has no icon, does not stack and is not a debuff.
            slowedBuff = Content.CreateAndAddBuff("MinatoSlowed", null, gold,
                canStack: false, isDebuff: false);
            slowedBuff.isHidden = true;

            // Unlike the other two, this buff stacks and counts as a debuff.
            markBuff = Content.CreateAndAddBuff("MinatoHiraishinMark", assetBundle.LoadAsset<Sprite>("texMinatoMarkBuffIcon"),
                gold, canStack: true, isDebuff: true);

            flashBuff = Content.CreateAndAddBuff("MinatoYellowFlash", assetBundle.LoadAsset<Sprite>("texMinatoFlashBuffIcon"),
                gold, canStack: false, isDebuff: false);
        }
    }
}
