using System;
using System.Reflection;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Object = UnityEngine.Object;

namespace MinatoMod.Survivors.Minato
{
    public static class MinatoAssets
    {
        public static GameObject targetRingPrefab;
        public static GameObject rasenganOrbPrefab;
        public static GameObject kunaiVisualPrefab;
        public static GameObject hiraishinSealEffect;
        public static GameObject hitSparkEffect;
        public static GameObject kunaiHitEffect;
        public static GameObject flashEffect;
        public static GameObject rasenganBlastEffect;
        public static GameObject senkoSlashEffect;
        public static GameObject markFormulaPrefab;
        public static GameObject kunaiProjectile;
        public static Material kunaiTrailMaterial;
        public static Material goldTrailMaterial;
        public static Material streakMaterial;
        public static Material ghostMaterial;
        public static NetworkSounds kunaiHitSound;
        public static NetworkSounds kunaiStickSound;
        public static NetworkSounds rasenganBlastSound;
        public static NetworkSounds senkoHitSound;
        internal static AssetBundle bundle;

        /// <summary>
        /// Order matters here. Materials and sounds load before the effects that use them. The
        /// projectile is built last because it tags its damage with MinatoDamage.mark, so
        /// MinatoDamage.Init must already have run.
        /// </summary>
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
            // The final false makes this the plain kunai, not the chakra variant read by
            // HiraishinKunai.
            kunaiProjectile = CreateKunaiProjectile("MinatoKunaiProjectile", "MinatoKunaiGhost", false);
        }

        private static void CreateEffects()
        {
            targetRingPrefab = LoadPrefab("MinatoTargetRing");
            rasenganOrbPrefab = LoadPrefab("MinatoRasenganOrb");
            // Each optional component is added only if its prefab loaded; a missing asset leaves
            // the field null rather than throwing.
            if (rasenganOrbPrefab)
                LightFlicker.AddTo(rasenganOrbPrefab);
            hitSparkEffect = LoadEffect("MinatoHitSpark", 1f);
            kunaiHitEffect = LoadEffect("MinatoKunaiHit", 1f);
            // Scaled effects honour the scale passed when spawned, so one prefab serves small and
            // large flashes.
            flashEffect = LoadScaledEffect("MinatoFlash", 0.8f, MinatoSounds.blinkIn);
            if (flashEffect)
                LightFade.AddTo(flashEffect, 0.35f);
            rasenganBlastEffect = LoadScaledEffect("MinatoRasenganBlast", 1.5f, MinatoSounds.rasenganBlast);
            if (rasenganBlastEffect)
                LightFade.AddTo(rasenganBlastEffect, 0.5f);
            senkoSlashEffect = LoadEffect("MinatoSenkoSlash", 0.6f);
            hiraishinSealEffect = LoadScaledEffect("MinatoHiraishinSeal", 0.9f);
            if (hiraishinSealEffect)
                LightFade.AddTo(hiraishinSealEffect, 0.5f);
            kunaiVisualPrefab = LoadPrefab("MinatoKunaiGhost");
        }

        private static void CreateBodyVisuals()
        {
            // The marker shows while a body has markBuff. The check reads MinatoBuffs.markBuff at
            // run time and guards null, so it is harmless before buffs exist.
            markFormulaPrefab = BodyVisual(LoadPrefab("MinatoMarkFormula"));
            if (markFormulaPrefab)
            {
                TempVisualEffectAPI.AddTemporaryVisualEffect(
                    markFormulaPrefab,
                    body => body && MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff),
                    true,
                    "");
            }
        }

        /// <summary>
        /// Wraps a prefab as a temporary body visual. It returns null for a missing source so
        /// callers can skip registration.
        /// </summary>
        internal static GameObject BodyVisual(GameObject source)
        {
            if (!source)
                return null;
            // Cloned without network registration; the visual is spawned locally per client.
            GameObject visual = PrefabAPI.InstantiateClone(
                source,
                source.name + "Visual",
                false);
            TemporaryVisualEffect visualEffect = visual.AddComponent<TemporaryVisualEffect>();
            visualEffect.visualTransform = visual.transform;
            // The timer starts disabled and is enabled only as an exit component. The visual then
            // lingers 0.3 s after the condition ends, instead of vanishing at once.
            DestroyOnTimer destroyOnTimer = visual.AddComponent<DestroyOnTimer>();
            destroyOnTimer.duration = 0.3f;
            destroyOnTimer.enabled = false;
            visualEffect.enterComponents = new MonoBehaviour[0];
            visualEffect.exitComponents = new MonoBehaviour[] { destroyOnTimer };
            return visual;
        }

        internal static GameObject LoadPrefab(string name)
        {
            GameObject gameObject = bundle.LoadAsset<GameObject>(name);
            if (!gameObject)
                Log.ErrorAssetBundle(name, bundle.name);
            return gameObject;
        }

        internal static Material LoadMaterial(string name)
        {
            Material material = bundle.LoadAsset<Material>(name);
            if (!material)
                Log.ErrorAssetBundle(name, bundle.name);
            return material;
        }

        /// <summary>
        /// Both DestroyOnTimer and VFXAttributes must be on the returned effect; a missing one
        /// throws here. Pooling is turned off so the changed lifetime applies to each spawn.
        /// </summary>
        internal static GameObject LoadEffect(string name, float lifetime, bool parentToTransform = false, string sound = "")
        {
            GameObject gameObject = Asset.LoadEffect(bundle, name, sound, parentToTransform);
            if (gameObject)
            {
                gameObject.GetComponent<DestroyOnTimer>().duration = lifetime;
                gameObject.GetComponent<VFXAttributes>().DoNotPool = true;
            }
            return gameObject;
        }

        internal static GameObject LoadScaledEffect(string name, float lifetime, string sound = "")
        {
            GameObject gameObject = LoadEffect(name, lifetime, false, sound);
            if (gameObject)
            {
                gameObject.GetComponent<EffectComponent>().applyScale = true;
            }
            return gameObject;
        }

        /// <summary>
        /// Builds a kunai from the Bandit shiv prefab. It returns null if the vanilla asset or its
        /// clone fails, and callers must tolerate a null kunaiProjectile.
        /// </summary>
        internal static GameObject CreateKunaiProjectile(string name, string ghostName, bool chakra)
        {
            GameObject ghost = Ghost(ghostName, ghostName + "Projectile");
            GameObject projectile = CloneVanillaProjectile(
                RoR2BepInExPack.GameAssetPathsBetter.RoR2_Base_Bandit2.Bandit2ShivProjectile_prefab,
                name,
                ghost);
            if (!projectile)
                return null;
            // Removes the shiv's impact, explosion, sticking and damage-zone behaviour so they do
            // not run alongside HiraishinKunai.
            DestroyAll<ProjectileSingleTargetImpact>(projectile);
            DestroyAll<ProjectileImpactExplosion>(projectile);
            DestroyAll<ProjectileStickOnImpact>(projectile);
            DestroyAll<ProjectileDotZone>(projectile);
            projectile.AddComponent<HiraishinKunai>().chakra = chakra;
            ProjectileSimple simple = projectile.GetComponent<ProjectileSimple>();
            if (simple)
            {
                // 110 units/s for 4 s gives at most 440 units of flight. With gravity off and no
                // steering after firing, it flies straight.
                simple.desiredForwardSpeed = 110f;
                simple.lifetime = 4f;
                simple.updateAfterFiring = false;
            }
            Rigidbody rigidbody = projectile.GetComponent<Rigidbody>();
            if (rigidbody)
                rigidbody.useGravity = false;
            ProjectileDamage damage = projectile.GetComponent<ProjectileDamage>();
            if (damage)
            {
                // Replaces the shiv's whole damage combo first, then adds the mark tag. Every
                // kunai hit therefore counts as a mark for WritesSeal.
                damage.damageType = DamageTypeCombo.GenericUtility;
                DamageAPI.AddModdedDamageType(ref damage.damageType, MinatoDamage.mark);
            }
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller)
                controller.procCoefficient = 1f;
            Content.AddProjectilePrefab(projectile);
            return projectile;
        }

        internal static GameObject Ghost(string name, string cloneName)
        {
            GameObject source = LoadPrefab(name);
            if (!source)
                return null;
            // The ghost is purely visual, so it is cloned without network registration.
            GameObject ghost = PrefabAPI.InstantiateClone(source, cloneName, false);
            ProjectileGhostController controller = ghost.AddComponent<ProjectileGhostController>();
            // The ghost keeps its own scale instead of copying the projectile's.
            controller.inheritScaleFromProjectile = false;
            VFXAttributes attributes = ghost.AddComponent<VFXAttributes>();
            attributes.DoNotPool = true;
            attributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            return ghost;
        }

        private static GameObject CloneVanillaProjectile(string address, string name, GameObject ghost)
        {
            GameObject source = LoadVanillaAsset<GameObject>(address);
            if (!source)
                return null;
            // True registers the clone for networking, which a spawned projectile needs.
            GameObject projectile = PrefabAPI.InstantiateClone(source, name, true);
            ProjectileController controller = projectile.GetComponent<ProjectileController>();
            if (controller && ghost)
            {
                controller.ghostPrefab = ghost;
                // Whichever of these fields exists is set to an empty reference, so only the
                // assigned ghostPrefab is used. If neither exists, nothing is changed.
                FieldInfo ghostField = typeof(ProjectileController).GetField("ghostPrefabAddress")
                    ?? typeof(ProjectileController).GetField("ghostPrefabReference");
                ghostField?.SetValue(controller, new AssetReferenceT<GameObject>(string.Empty));
            }
            return projectile;
        }

        private static void DestroyAll<T>(GameObject prefab) where T : Component
        {
            // Includes inactive children. DestroyImmediate with true is needed because the target
            // is a prefab asset, not a scene object.
            foreach (T component in prefab.GetComponentsInChildren<T>(true))
                Object.DestroyImmediate(component, true);
        }

        /// <summary>
        /// Blocks until the Addressables load ends, so call it only during setup. It logs a failure
        /// and returns null.
        /// </summary>
        public static T LoadVanillaAsset<T>(string guid) where T : Object
        {
            AsyncOperationHandle<T> operation = Addressables.LoadAssetAsync<T>(guid);
            T asset = operation.WaitForCompletion();
            if (!asset)
                Log.Error($"Could not load vanilla asset {guid} as {typeof(T).Name}");
            return asset;
        }
    }
}
