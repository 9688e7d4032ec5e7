/*
 * Reserves four modded damage types once and offers helpers that tag attacks with them or test
 * incoming DamageInfo for them. Every test returns false on null. WritesSeal combines these tags
 * with the proc coefficient and damage source to decide whether a hit records a seal.
 */
using R2API;
using RoR2;

namespace MinatoMod.Survivors.Minato
{
    // Damage that has to stay distinguishable after the server applies it.
    public static class MinatoDamage
    {
        public static DamageAPI.ModdedDamageType mark;
        public static DamageAPI.ModdedDamageType arrival;
        public static DamageAPI.ModdedDamageType senko;
        public static DamageAPI.ModdedDamageType sealCut;

        /// <summary>
        /// Must run before anything tags or tests with these types, including the kunai projectile
        /// setup in MinatoAssets.
        /// </summary>
        public static void Init()
        {
            mark = DamageAPI.ReserveDamageType();
            arrival = DamageAPI.ReserveDamageType();
            senko = DamageAPI.ReserveDamageType();
            sealCut = DamageAPI.ReserveDamageType();
        }

        public static bool IsSealCut(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, sealCut);
        }

        // Skill hits and the kunai write a seal; damage without proc coefficient, seal cuts,
        // flagged damage types and hazard sources do not.
        public static bool WritesSeal(DamageInfo damageInfo)
        {
            // Seal cuts are excluded first, so a seal cut never writes a seal, even when it
            // carries a skill source.
            if (damageInfo == null || damageInfo.procCoefficient <= 0f || IsSealCut(damageInfo))
            {
                return false;
            }
            // The raw damage-type mask and the hazard source override everything below. For
            // example, a Primary hit carrying either one still returns false.
            if (((int)damageInfo.damageType.damageType & 67108864) != 0
                || (damageInfo.damageType.damageSource & DamageSource.Hazard) != 0)
            {
                return false;
            }
            // Example: proc 0.5 with a Secondary source and no flags returns true. Proc 1 with no
            // skill source but the mark tag also returns true.
            return (damageInfo.damageType.damageSource
                    & (DamageSource.Primary | DamageSource.Secondary | DamageSource.Utility | DamageSource.Special)) != 0
                || IsMark(damageInfo);
        }

        public static void Mark(OverlapAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, mark);
        }

        public static void Mark(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, mark);
        }

        public static void Arrival(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, arrival);
        }

        public static void Senko(BlastAttack attack)
        {
            DamageAPI.AddModdedDamageType(attack, senko);
        }

        public static bool IsMark(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, mark);
        }

        public static bool IsArrival(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, arrival);
        }

        public static bool IsSenko(DamageInfo damageInfo)
        {
            return damageInfo != null && DamageAPI.HasModdedDamageType(damageInfo, senko);
        }
    }
}
