using System;
using RoR2;
using UnityEngine;

namespace MinatoMod.Forms
{
    // The other half of hit stop: the melee attack already pauses the
    // attacker, so this freezes the victim's animation on every hit the
    // chosen bodies land.
    public static class HitStop
    {
        // Short enough that a fast combo never stacks into a long stall.
        private const float duration = 0.08f;
        private static Func<CharacterBody, bool> applies;

        public static void Init(Func<CharacterBody, bool> applies)
        {
            HitStop.applies = applies;
            GlobalEventManager.onServerDamageDealt += OnServerDamageDealt;
        }

        private static void OnServerDamageDealt(DamageReport report)
        {
            CharacterBody victim = report.victimBody;
            // Damage over time has no proc and lands no blow.
            if (!victim || victim == report.attackerBody || report.damageInfo.procCoefficient <= 0f || !applies(report.attackerBody)) return;
            Transform model = victim.modelLocator ? victim.modelLocator.modelTransform : null;
            Animator animator = model ? model.GetComponent<Animator>() : null;
            if (!animator) return;
            Freeze freeze = animator.GetComponent<Freeze>();
            if (!freeze)
            {
                freeze = animator.gameObject.AddComponent<Freeze>();
                freeze.animator = animator;
                freeze.speed = animator.speed;
                animator.speed = 0f;
            }
            // A new hit restarts the pause instead of adding to it.
            freeze.left = duration;
        }

        private class Freeze : MonoBehaviour
        {
            public Animator animator;
            public float speed;
            public float left;

            private void Update()
            {
                left -= Time.deltaTime;
                if (left > 0f) return;
                if (animator) animator.speed = speed;
                Destroy(this);
            }
        }
    }
}
