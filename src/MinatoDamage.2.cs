using R2API;
using RoR2;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoDamage
    {
        public static DamageAPI.ModdedDamageType mark;
        public static DamageAPI.ModdedDamageType arrival;
        public static DamageAPI.ModdedDamageType senko;
        public static DamageAPI.ModdedDamageType sealCut;

        /// <summary>
        /// Must run before MinatoAssets.Init, which tags the kunai with mark.
        /// </summary>
        public static void Init()
        {
            MinatoDamage.mark = DamageAPI.ReserveDamageType();
            MinatoDamage.arrival = DamageAPI.ReserveDamageType();
            MinatoDamage.senko = DamageAPI.ReserveDamageType();
            MinatoDamage.sealCut = DamageAPI.ReserveDamageType();
        }

        public static bool IsSealCut(DamageInfo damageInfo)
        {
            return damageInfo != null &&
                   DamageAPI.HasModdedDamageType(damageInfo, MinatoDamage.sealCut);
        }

        /// <summary>
        /// Decides whether a hit leaves a seal. Null input, a proc coefficient of zero or less, or
        /// a sealCut tag never writes one.
        /// </summary>
        public static bool WritesSeal(DamageInfo damageInfo)
        {
            if (damageInfo == null || damageInfo.procCoefficient <= 0f || IsSealCut(damageInfo))
                return false;
            // Hits carrying this damage-type flag or this damage-source bit never write a seal,
            // even when they also come from a skill.
            if ((damageInfo.damageType.damageType & (DamageType)67108864) != 0 ||
                (damageInfo.damageType.damageSource & (DamageSource)32) != 0)
            {
                return false;
            }
            DamageSource sources = damageInfo.damageType.damageSource;
            // Otherwise any skill-slot source writes a seal, and so does a mark-tagged hit with no
            // skill source, such as a kunai.
            return (sources & (DamageSource.Primary | DamageSource.Secondary |
                               DamageSource.Utility | DamageSource.Special)) != 0
                || IsMark(damageInfo);
        }

        public static void Mark(OverlapAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, MinatoDamage.mark);
        }

        public static void Mark(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, MinatoDamage.mark);
        }

        public static void Arrival(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, MinatoDamage.arrival);
        }

        public static void Senko(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, MinatoDamage.senko);
        }

        public static bool IsMark(DamageInfo damageInfo)
        {
            return damageInfo != null &&
                   DamageAPI.HasModdedDamageType(damageInfo, MinatoDamage.mark);
        }

        public static bool IsArrival(DamageInfo damageInfo)
        {
            return damageInfo != null &&
                   DamageAPI.HasModdedDamageType(damageInfo, MinatoDamage.arrival);
        }

        public static bool IsSenko(DamageInfo damageInfo)
        {
            return damageInfo != null &&
                   DamageAPI.HasModdedDamageType(damageInfo, MinatoDamage.senko);
        }
    }
}
