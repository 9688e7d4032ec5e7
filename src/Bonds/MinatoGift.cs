using System;
using KizunaMod;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Bonds
{
    // Minato's kit gift: when an ally takes a heavy hit, the hit is cancelled and
    // the ally is flashed to one of his kunai.
    public static class MinatoGift
    {
        public const float bigHit = 0.25f;    // a quarter of the ally's health, at once
        public const float cooldown = 25f;    // his reflex, server-side
        public const float kunaiReach = 80f;  // how far he looks for one of his marks
        const float sideDistance = 2.5f;      // the fallback: just off to his side

        public static void Init()
        {
            // The rescue runs before orig, so setting rejected takes effect on this same hit.
            On.RoR2.HealthComponent.TakeDamageProcess += (orig, self, damageInfo) =>
            {
                try
                {
                    // Only the server decides rescues.
                    if (NetworkServer.active && self && damageInfo != null) TryRescue(self, damageInfo);
                }
                catch (Exception e) { Log.Error("MinatoGift: " + e); }
                orig(self, damageInfo);
            };
        }

        static void TryRescue(HealthComponent health, DamageInfo damageInfo)
        {
            CharacterBody victim = health.body;
            if (!victim || damageInfo.rejected) return;
            // The threshold scales with full combined health: 400 means hits of 100 or more.
            if (damageInfo.damage < health.fullCombinedHealth * bigHit) return;
            if (KizunaKit.IsDot(damageInfo)) return;
            if ((damageInfo.damageType.damageType &
                 (DamageType.BypassOneShotProtection | DamageType.VoidDeath)) != 0) return; // execute-style

            // Only the first giver who passes the checks rescues, and the method then returns.
            foreach (CharacterBody minato in KizunaGifts.Givers("MinatoBody"))
            {
                if (!KizunaGifts.Receives(minato, victim)) continue;
                // The cooldown is keyed to the victim, so when it is not ready no other giver is
                // tried.
                if (!KizunaKit.Ready(victim, "MinatoRescue", "gift", cooldown)) return;

                Vector3 spot = Destination(minato, victim);
                Vector3 from = victim.corePosition;
                damageInfo.rejected = true;                              // the hit never lands
                victim.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, 0.5f); // the frames it takes to move

                if (MinatoAssets.flashEffect)
                {
                    EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = from, scale = 2.5f }, true);
                    EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = spot + Vector3.up, scale = 2.5f }, true);
                }
                // The direction is a zero vector when the hit has no attacker.
                Vector3 away = damageInfo.attacker ? damageInfo.attacker.transform.position - spot : Vector3.zero;
                KizunaGifts.Teleport(victim, spot, away);                // faces whatever hit him
                KizunaGifts.Give(minato, victim, 3f);
                Log.Info($"[MinatoGift] {victim.name} flashed away from a hit of {damageInfo.damage:0} " +
                         $"({damageInfo.damage / health.fullCombinedHealth:P0})");
                return;
            }
        }

        // The planted mark of his nearest to the ally, or his right side if he
        // has none within reach.
        static Vector3 Destination(CharacterBody minato, CharacterBody ally)
        {
            Vector3 spot = Vector3.zero;
            // The search starts at reach squared, so only marks within 80 units count. Squared
            // distances avoid a square root.
            float nearestSqrDistance = kunaiReach * kunaiReach;
            bool found = false;
            foreach (HiraishinKunai kunai in HiraishinKunai.all)
            {
                // This skips other owners' kunai, kunai that are not marks, and kunai still in
                // flight.
                if (!kunai || kunai.Owner != minato.gameObject || !kunai.IsMark || kunai.Flying) continue;
                float d = (kunai.transform.position - ally.corePosition).sqrMagnitude;
                if (d < nearestSqrDistance) { nearestSqrDistance = d; spot = kunai.transform.position; found = true; }
            }
            if (found) return Kizuna.Ground(spot, 2f, 8f);

            // No mark — just off to his right.
            Vector3 heading = minato.characterDirection ? minato.characterDirection.forward : minato.transform.forward;
            // up × heading gives his level right-hand side.
            Vector3 right = Vector3.Cross(Vector3.up, heading).normalized;
            return Kizuna.Ground(minato.footPosition + right * sideDistance, 2f, 6f);
        }
    }
}
