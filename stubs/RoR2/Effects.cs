// Stand-in for RoR2's effects and sounds: EffectManager (spawns and prints), effect components, temporary visuals, shakes, Util.
using RoR2.Audio;
using UnityEngine;
using Object = UnityEngine.Object;

namespace RoR2
{
    public static partial class EffectManager
    {
        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab) return;
            GameObject effect = Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            EffectComponent component = effect.GetComponent<EffectComponent>();
            if (component)
            {
                component.effectData = effectData;
                // The prefab is always instantiated locally with no pooling, and transmit is
                // ignored, whereas RoR2 also sends a transmitted effect to the other players over
                // the network.
                if (component.applyScale) effect.transform.localScale = Vector3.one * effectData.scale;
                Transform referenced = effectData.rootObject ? effectData.rootObject.transform : null;
                if (referenced && component.positionAtReferencedTransform) effect.transform.position = referenced.position;
                if (referenced && component.parentToReferencedTransform) effect.transform.SetParent(referenced, true);
            }
            Engine.Log($"effect: {effectPrefab.name} at {effectData.origin}");
        }

        /// <summary>
        /// Nothing is played and transmit is ignored: the event name is only logged, while RoR2
        /// plays the networked sound and, when transmitting, sends it to the other players.
        /// </summary>
        public static void SimpleSoundEffect(NetworkSoundEventIndex soundEventIndex, Vector3 soundPosition, bool transmit)
        {
            string eventName = NetworkSoundEventCatalog.GetEventNameFromNetworkIndex(soundEventIndex);
            if (eventName != null) Engine.Log($"sound: {eventName} at {soundPosition}");
        }
    }

    public partial class EffectData
    {
        public Vector3 origin, start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f, genericFloat;
        public GameObject rootObject;
    }

    public partial class EffectComponent : MonoBehaviour
    {
        public EffectData effectData;
        public bool applyScale, parentToReferencedTransform, positionAtReferencedTransform;
        public string soundName;

        void Start()
        {
            if (!string.IsNullOrEmpty(soundName)) Util.PlaySound(soundName, gameObject);
        }
    }

    public partial class EffectDef
    {
        public GameObject prefab;
        public EffectDef(GameObject prefab) { this.prefab = prefab; }
    }

    public partial class VFXAttributes : MonoBehaviour
    {
        public VFXPriority vfxPriority;
        public bool DoNotPool;

        public enum VFXPriority : int
        {
            Always = 2,
        }
    }

    public partial class DestroyOnTimer : MonoBehaviour
    {
        public float duration;
        float age;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (age > duration) Destroy(gameObject);
        }
    }

    // Follows its body; on Exit the exit components take over and its DestroyOnTimer (if any) ends it.
    public partial class TemporaryVisualEffect : MonoBehaviour
    {
        public Transform visualTransform, parentTransform;
        public MonoBehaviour[] enterComponents, exitComponents;
        public VisualState visualState;

        void LateUpdate()
        {
            if (!parentTransform)
            {
                Destroy(gameObject);
                return;
            }
            transform.position = parentTransform.position;
            bool entered = visualState == VisualState.Enter;
            foreach (MonoBehaviour component in enterComponents) component.enabled = entered;
            foreach (MonoBehaviour component in exitComponents) component.enabled = !entered;
            if (!entered && !GetComponent<DestroyOnTimer>()) Destroy(gameObject);
        }

        public enum VisualState
        {
            Enter,
            Exit,
        }
    }

    public partial struct Wave
    {
        public float amplitude, frequency, cycleOffset;
    }

    // A shake at a point for its duration; the camera's reading of it is presentation, so nothing is kept.
    public partial class ShakeEmitter : MonoBehaviour
    {
        /// <summary>
        /// The wave, radius and amplitudeFalloff are ignored, so no camera ever shakes; the emitter
        /// is only an empty object that is destroyed after duration seconds, unlike RoR2, where
        /// cameras in range shake.
        /// </summary>
        public static ShakeEmitter CreateSimpleShakeEmitter(Vector3 position, Wave wave, float duration, float radius, bool amplitudeFalloff)
        {
            ShakeEmitter emitter = new GameObject("ShakeEmitter").AddComponent<ShakeEmitter>();
            emitter.transform.position = position;
            Destroy(emitter.gameObject, duration);
            return emitter;
        }
    }

    public partial class NetworkSoundEventDef : ScriptableObject
    {
        public NetworkSoundEventIndex index = NetworkSoundEventIndex.Invalid;
        public string eventName;
    }

    public static partial class Util
    {
        static uint lastPlayingId;

        internal static string Name(Object o) => o ? o.name.Replace("(Clone)", "") : "none";

        /// <summary>
        /// The sound is only logged here, whereas RoR2 posts the event to the Wwise sound engine;
        /// the returned id is a running counter, not a playing id handed back by a sound engine.
        /// </summary>
        public static uint PlaySound(string soundString, GameObject gameObject)
        {
            Engine.Log($"sound: {soundString} ({Name(gameObject)})");
            return ++lastPlayingId;
        }

        /// <summary>
        /// The attackSpeedStat is ignored, so this is the same as PlaySound, unlike RoR2, which
        /// also passes the attack speed to the sound engine.
        /// </summary>
        public static uint PlayAttackSpeedSound(string soundString, GameObject gameObject, float attackSpeedStat) => PlaySound(soundString, gameObject);

        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => forward.sqrMagnitude > 1e-6f ? Quaternion.LookRotation(forward) : Quaternion.identity;

        // The nearest hit that is not part of the body itself.
        public static bool CharacterRaycast(GameObject bodyObject, Ray ray, out RaycastHit hitInfo, float maxDistance, LayerMask layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            float travelled = 0f;
            while (Physics.Raycast(ray.origin + ray.direction * travelled, ray.direction, out hitInfo, maxDistance - travelled, layerMask, queryTriggerInteraction))
            {
                travelled += hitInfo.distance;
                if (!hitInfo.collider.transform.IsChildOf(bodyObject.transform))
                {
                    hitInfo.distance = travelled;
                    return true;
                }
                travelled += 0.01f;
            }
            return false;
        }
    }
}
