/*
 * Provides the blast and seal effect used when Hiraishin arrives. Burst builds a blast around the
 * body's core and lets MinatoDamage adjust it before firing. It then spawns the seal at the feet,
 * scaled to the blast radius, and a short camera shake. Seal can also be called alone for only the
 * visual.
 */
using RoR2;
using UnityEngine;
using UnityEngine.SceneManagement;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    public static class HiraishinArrival
    {
        public static void Burst(CharacterBody body, Vector3 feet, Vector3 core)
        {
            // Only the body's effective authority fires, so one blast is made per arrival.
            if (!body || !body.hasEffectiveAuthority) return;

            BlastAttack blast = new BlastAttack
            {
                attacker = body.gameObject,
                inflictor = body.gameObject,
                teamIndex = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                position = core,
                radius = MinatoStaticValues.arrivalBurstRadius,
                falloffModel = BlastAttack.FalloffModel.None,
                baseDamage = MinatoStaticValues.arrivalBurstDamageCoefficient * body.damage,
                baseForce = 600f,
                bonusForce = Vector3.up * 200f,
                crit = body.RollCrit(),
                damageType = DamageTypeCombo.GenericUtility,
                procCoefficient = 1f
            };
            MinatoDamage.Arrival(blast);
            blast.Fire();

            Seal(feet, MinatoStaticValues.arrivalBurstRadius, true);

            ShakeEmitter.CreateSimpleShakeEmitter(core,
                new Wave { amplitude = 1.2f, frequency = 30f, cycleOffset = 0f }, 0.15f, 12f, true);
        }

        public static void Seal(Vector3 feet, float radius, bool transmit)
        {
            // Does nothing when the effect asset is missing; the origin is raised 0.05 above the
            // feet, and transmit decides whether the effect is sent over the network.
            if (MinatoAssets.hiraishinSealEffect)
                EffectManager.SpawnEffect(MinatoAssets.hiraishinSealEffect,
                    new EffectData { origin = feet + Vector3.up * 0.05f, scale = radius }, transmit);
        }

    }
}
