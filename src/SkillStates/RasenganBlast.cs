using RoR2;
using RoR2.Audio;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // The two bursts a rasengan has: the impact where it stops or where the blink goes, with a lift
    // so the thing hit leaves the position it was hit in, and the seal cuts.
    internal static class RasenganBlast
    {
        public static void Fire(GameObject attacker, TeamIndex team, float damage, bool crit, Vector3 position,
            float radius, float lift, bool arrival)
        {
            var combo = DamageTypeCombo.GenericSecondary;
            // The stun is added to a local copy, leaving GenericSecondary itself unchanged.
            combo.damageType |= DamageType.Stun1s;

            var attack = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = MinatoStaticValues.rasenganForce,
                bonusForce = Vector3.up * lift,
                crit = crit,
                damageType = combo,
                procCoefficient = 1f
            };

            // Arrival adjusts the attack, so it must run before Fire.
            if (arrival) MinatoDamage.Arrival(attack);

            attack.Fire();

            if (MinatoAssets.rasenganBlastEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.rasenganBlastEffect, new EffectData
                {
                    origin = position,
                    scale = radius
                }, transmit: true);
            }

            // The shake reaches three times the blast radius.
            ShakeEmitter.CreateSimpleShakeEmitter(position, new Wave
            {
                amplitude = 2f,
                frequency = 25f,
                cycleOffset = 0f
            }, 0.3f, radius * 3f, true);
        }

        // The cuts the seals opened, burst out along with the rasengan's own, without adding to its
        // lift - the seal damage is the point, not the knock.
        public static void FireSeals(GameObject attacker, TeamIndex team, float damage, bool crit,
            Vector3 position, float radius)
        {
            var attack = new BlastAttack
            {
                attacker = attacker,
                inflictor = attacker,
                teamIndex = team,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = position,
                radius = radius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = damage,
                baseForce = 0f,
                crit = crit,
                damageType = DamageTypeCombo.GenericSecondary,
                procCoefficient = 1f
            };
            // The modded type must be attached before Fire, or the hits go out without it.
            R2API.DamageAPI.AddModdedDamageType(attack, MinatoDamage.sealCut);

            attack.Fire();

            if (MinatoAssets.senkoSlashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.senkoSlashEffect, new EffectData
                {
                    origin = position,
                    rotation = Random.rotationUniform,
                    scale = 2f
                }, transmit: true);
            }
        }
    }
}
