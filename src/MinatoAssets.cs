/*
 * Loads the mod's bundle assets once at startup and turns them into game content: network sounds,
 * trail materials, one-shot effects, a buff-tracking body visual and a networked kunai projectile.
 * Init stores the bundle first because every loader here reads the static bundle field. It then
 * runs the steps in a fixed order and ends with the projectile, which expects MinatoDamage.Init to
 * have already reserved the mark damage type. A failed load is logged and leaves its field null,
 * and each later step tests for null before configuring the asset. All results sit in static
 * fields for the rest of the kit to read.
 */
using System;
using System.Reflection;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using RoR2BepInExPack;

namespace MinatoMod.Survivors.Minato
{
    // Asset bundle wiring: prefabs, cloned visuals and the kunai projectile, built once at startup.
    public static class MinatoAssets
    {
        public static GameObject targetRingPrefab;
        public static GameObject rasenganOrbPrefab;
        public static GameObject kunaiVisualPrefab;

        // Effects.
        public static GameObject hiraishinSealEffect;
        public static GameObject hitSparkEffect;
        public static GameObject kunaiHitEffect;
        public static GameObject flashEffect;
        public static GameObject rasenganBlastEffect;
        public static GameObject senkoSlashEffect;

        // Body visuals.
        public static GameObject markFormulaPrefab;
        public static GameObject kunaiProjectile;
        public static Material kunaiTrailMaterial;
        public static Material goldTrailMaterial;
        public static Material streakMaterial;
        public static Material ghostMaterial;

        public static NetworkSoundEventDef kunaiHitSound;
        public static NetworkSoundEventDef kunaiStickSound;
        public static NetworkSoundEventDef rasenganBlastSound;
        public static NetworkSoundEventDef senkoHitSound;

        /// <summary>
        /// Set by Init and read by every loader below, so none of them can be called before Init.
        /// </summary>
        internal static AssetBundle bundle;

        public static void Init(AssetBundle assetBundle)
        {
            bundle = assetBundle;

            kunaiHitSound = Content.CreateAndAddNetworkSounds(MinatoSounds.kunaiHit);
            kunaiStickSound = Content.CreateAndAddNetworkSounds(MinatoSounds.kunaiStick);
            rasenganBlastSound = Content.CreateAndAddNetworkSounds(MinatoSounds.rasenganBlast);
            senkoHitSound = Content.CreateAndAddNetworkSounds(MinatoSounds.senkoHit);

            kunaiTrailMaterial = LoadMaterial("matMinatoKunaiTrail");
            goldTrailMaterial = LoadMaterial("matMinatoGoldTrail");
            streakMaterial = LoadMaterial("matMinatoStreak");
            ghostMaterial = LoadMaterial("matMinatoGhost");

            CreateEffects();
            CreateBodyVisuals();

            // The chakra flag is passed straight to the HiraishinKunai controller; here the plain
            // variant is built.
            kunaiProjectile = CreateKunaiProjectile("MinatoKunaiProjectile", "MinatoKunaiGhost", chakra: false);
        }

        private static void CreateEffects()
        {
            targetRingPrefab = LoadPrefab("MinatoTargetRing");

            rasenganOrbPrefab = LoadPrefab("MinatoRasenganOrb");
            // LoadPrefab has already logged a missing orb, so this step just skips it.
            if (rasenganOrbPrefab)
            {
                LightFlicker.AddTo(rasenganOrbPrefab);
            }

            hitSparkEffect = LoadEffect("MinatoHitSpark", 1f);
            kunaiHitEffect = LoadEffect("MinatoKunaiHit", 1f);

            // The flash gets a sound, a spawn-time scale and a LightFade. The LightFade value is
            // separate from the 0.8 second effect lifetime.
            flashEffect = LoadScaledEffect("MinatoFlash", 0.8f, MinatoSounds.blinkIn);
            if (flashEffect) LightFade.AddTo(flashEffect, 0.35f);

            rasenganBlastEffect = LoadScaledEffect("MinatoRasenganBlast", 1.5f, MinatoSounds.rasenganBlast);
            if (rasenganBlastEffect) LightFade.AddTo(rasenganBlastEffect, 0.5f);

            senkoSlashEffect = LoadEffect("MinatoSenkoSlash", 0.6f);

            hiraishinSealEffect = LoadScaledEffect("MinatoHiraishinSeal", 0.9f);
            if (hiraishinSealEffect) LightFade.AddTo(hiraishinSealEffect, 0.5f);

            // This is the raw bundle asset. CreateKunaiProjectile later clones the same asset as
            // its ghost, so components added to that clone do not appear on this prefab.
            kunaiVisualPrefab = LoadPrefab("MinatoKunaiGhost");
        }

        private static void CreateBodyVisuals()
        {
            // The mark chain has no duration of its own: it tracks the buff, so it ends the same
            // instant the buff does.
            markFormulaPrefab = BodyVisual(LoadPrefab("MinatoMarkFormula"));
            if (markFormulaPrefab)
            {
                // The condition is evaluated per body each time it is checked, not when it is
                // registered. So MinatoBuffs.markBuff only has to exist by then, and until it
                // does, or when the body is null, the result is false. Any stack count of the mark
                // shows the one visual.
                TempVisualEffectAPI.AddTemporaryVisualEffect(
                    markFormulaPrefab,
                    body => body && MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff),
                    true);
            }
        }

        // A transform-following visual that destroys itself a beat after its condition ends.
        internal static GameObject BodyVisual(GameObject source)
        {
            if (!source) return null;
            // Cloned without network registration because it is a local visual, and the source
            // asset is left unchanged.
            GameObject clone = PrefabAPI.InstantiateClone(source, source.name + "Visual", false);

            TemporaryVisualEffect visual = clone.AddComponent<TemporaryVisualEffect>();
            visual.visualTransform = clone.transform;

            // The timer starts disabled and is the only exit component, so the 0.3 second
            // countdown starts when the visual exits, not when it spawns.
            DestroyOnTimer timer = clone.AddComponent<DestroyOnTimer>();
            timer.duration = 0.3f;
            timer.enabled = false;

            // An empty but non-null enter list means nothing is toggled when the visual appears.
            visual.enterComponents = new MonoBehaviour[0];
            visual.exitComponents = new MonoBehaviour[] { timer };
            return clone;
        }

        internal static GameObject LoadPrefab(string name)
        {
            GameObject value = bundle.LoadAsset<GameObject>(name);
            // A miss is logged with the bundle name and null is still returned, so each caller
            // must test the result.
            if (!value) Log.ErrorAssetBundle(name, bundle.name);
            return value;
        }

        internal static Material LoadMaterial(string name)
        {
            Material value = bundle.LoadAsset<Material>(name);
            if (!value) Log.ErrorAssetBundle(name, bundle.name);
            return value;
        }

        internal static GameObject LoadEffect(string name, float lifetime,
            bool parentToTransform = false, string sound = "")
        {
            // The lifetime overrides the effect's DestroyOnTimer duration, for example 0.6 seconds
            // for the slash. Pooling is switched off for every effect loaded through here.
            GameObject effect = Modules.Asset.LoadEffect(bundle, name, sound, parentToTransform);
            if (effect)
            {
                effect.GetComponent<DestroyOnTimer>().duration = lifetime;
                effect.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return effect;
        }

        internal static GameObject LoadScaledEffect(string name, float lifetime, string sound = "")
        {
            GameObject effect = LoadEffect(name, lifetime, false, sound);
            // The flash, blast and seal effects go through this path, so they are sized by the
            // scale they are spawned with.
            if (effect) effect.GetComponent<EffectComponent>().applyScale = true;
            return effect;
        }

        // A clone of the vanilla knife projectile with its impact components stripped.
        internal static GameObject CreateKunaiProjectile(string name, string ghostName, bool chakra)
        {
            // The ghost is built first so it can be handed to the clone. If its asset is missing,
            // this is null and the vanilla ghost stays on the controller.
            GameObject ghost = Ghost(ghostName, ghostName + "Projectile");

            GameObject prefab = CloneVanillaProjectile(
                GameAssetPathsBetter.RoR2_Base_Bandit2.Bandit2ShivProjectile_prefab, name, ghost);
            // Null here means the vanilla asset failed to load; nothing is registered and the
            // caller gets null.
            if (!prefab) return null;

            // This removes the vanilla single-target impact, explosion, sticking and damage-zone
            // components, including any on inactive children.
            DestroyAll<ProjectileSingleTargetImpact>(prefab);
            DestroyAll<ProjectileImpactExplosion>(prefab);
            DestroyAll<ProjectileStickOnImpact>(prefab);
            DestroyAll<ProjectileDotZone>(prefab);

            HiraishinKunai controller = prefab.AddComponent<HiraishinKunai>();
            controller.chakra = chakra;

            ProjectileSimple simple = prefab.GetComponent<ProjectileSimple>();
            if (simple)
            {
                simple.desiredForwardSpeed = MinatoStaticValues.kunaiSpeed;
                simple.lifetime = MinatoStaticValues.kunaiFlightTime;
                // Speed and flight time come from MinatoStaticValues. Together with gravity being
                // turned off below, the kunai does not arc.
                simple.updateAfterFiring = false;
            }

            Rigidbody body = prefab.GetComponent<Rigidbody>();
            if (body) body.useGravity = false;

            ProjectileDamage damage = prefab.GetComponent<ProjectileDamage>();
            if (damage)
            {
                // The mark tag lets MinatoDamage.WritesSeal accept kunai hits through IsMark. The
                // proc coefficient of 1 set below passes its greater-than-zero check.
                damage.damageType = DamageTypeCombo.GenericUtility;
                DamageAPI.AddModdedDamageType(ref damage.damageType, MinatoDamage.mark);
            }

            ProjectileController projectileController = prefab.GetComponent<ProjectileController>();
            if (projectileController) projectileController.procCoefficient = 1f;

            Content.AddProjectilePrefab(prefab);
            return prefab;
        }

        internal static GameObject Ghost(string name, string cloneName)
        {
            GameObject source = LoadPrefab(name);
            if (!source) return null;

            GameObject ghost = PrefabAPI.InstantiateClone(source, cloneName, false);
            ghost.AddComponent<ProjectileGhostController>().inheritScaleFromProjectile = false;

            VFXAttributes attributes = ghost.AddComponent<VFXAttributes>();
            attributes.DoNotPool = true;
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            return ghost;
        }

        private static GameObject CloneVanillaProjectile(string address, string name, GameObject ghost)
        {
            GameObject source = LoadVanillaAsset<GameObject>(address);
            if (!source) return null;

            // Registered for networking, unlike the ghost and body-visual clones, because
            // projectiles are spawned through the game's networked projectile system.
            GameObject clone = PrefabAPI.InstantiateClone(source, name, true);
            ProjectileController controller = clone.GetComponent<ProjectileController>();
            if (controller && ghost)
            {
                controller.ghostPrefab = ghost;
                // The ghost address field is looked up by name with a fallback name. Whichever
                // field exists is overwritten with an empty reference; if neither exists, only the
                // direct ghostPrefab assignment applies.
                FieldInfo asset = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                if (asset != null) asset.SetValue(controller,
                    new AssetReferenceT<GameObject>(string.Empty));
            }
            return clone;
        }

        private static void DestroyAll<T>(GameObject prefab) where T : Component
        {
            T[] components = prefab.GetComponentsInChildren<T>(true);
            for (int i = 0; i < components.Length; i++)
            {
                // DestroyImmediate with asset destruction allowed removes the component from the
                // prefab clone at once, before the next configuration step runs.
                UnityEngine.Object.DestroyImmediate(components[i], true);
            }
        }

        // Vanilla content is loaded through Addressables by its address.
        public static T LoadVanillaAsset<T>(string guid) where T : UnityEngine.Object
        {
            // WaitForCompletion blocks until the Addressables load finishes, so the caller gets
            // the asset or null right away. A failure is logged with the address and the requested
            // type.
            T result = Addressables.LoadAssetAsync<T>(guid).WaitForCompletion();
            if (!result) Log.Error($"Could not load vanilla asset {guid} as {typeof(T).Name}");
            return result;
        }
    }
}
