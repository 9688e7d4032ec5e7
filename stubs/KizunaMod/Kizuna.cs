// Stand-in for KizunaMod's team-up registry: characters, bond parts, checks, places, signals, partners, anchors.
using System;
using System.Collections.Generic;
using System.Linq;
using R2API;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    public static partial class Kizuna
    {
        public partial class Signal
        {
            public CharacterBody source;
            public CharacterBody other;
            public Vector3 point;
            public float value;
        }

        public static GameObject KuramaCloak = Cloak();

        static GameObject Cloak()
        {
            GameObject cloak = Engine.MakePrefab(new GameObject("KuramaCloak"));
            TemporaryVisualEffect visual = cloak.AddComponent<TemporaryVisualEffect>();
            visual.enterComponents = visual.exitComponents = new MonoBehaviour[0];
            return cloak;
        }

        static readonly Dictionary<string, (Func<CharacterBody, bool> shown, GameObject chargeEffect)> characters = new Dictionary<string, (Func<CharacterBody, bool>, GameObject)>();
        static readonly Dictionary<string, Dictionary<string, Type>> parts = new Dictionary<string, Dictionary<string, Type>>();
        // Checks, counts and places one character offers the others, by name.
        static readonly Dictionary<string, Delegate> services = new Dictionary<string, Delegate>();
        static readonly Dictionary<string, GameObject> shared = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Action<Signal>> handlers = new Dictionary<string, Action<Signal>>();
        static readonly Dictionary<(GameObject, string), Transform> anchors = new Dictionary<(GameObject, string), Transform>();

        public static void RegisterCharacter(string bodyName, Func<CharacterBody, bool> shown, GameObject chargeEffect)
        {
            characters[bodyName] = (shown, chargeEffect);
        }

        public static void RegisterPart<T>(string comboName, string bodyName) where T : KizunaPart
        {
            if (!parts.TryGetValue(comboName, out var byBody))
            {
                parts[comboName] = byBody = new Dictionary<string, Type>();
            }
            byBody[bodyName] = typeof(T);
        }

        public static void RegisterCheck(string name, Func<CharacterBody, bool> check) => services[name] = check;
        public static void RegisterCount(string name, Func<CharacterBody, int> count) => services[name] = count;
        public static void RegisterPlaces(string name, Func<CharacterBody, List<Vector3>> places) => services[name] = places;
        public static void Share(string name, GameObject effectPrefab) => shared[name] = effectPrefab;

        // A check nobody registered (its character is not installed) answers false.
        public static bool Check(string name, CharacterBody body) =>
            services.TryGetValue(name, out var check) && ((Func<CharacterBody, bool>)check)(body);

        public static int Count(string name, CharacterBody body) =>
            services.TryGetValue(name, out var count) ? ((Func<CharacterBody, int>)count)(body) : 0;

        public static IEnumerable<Vector3> Places(string name, CharacterBody body) =>
            services.TryGetValue(name, out var places) ? ((Func<CharacterBody, List<Vector3>>)places)(body) : Enumerable.Empty<Vector3>();

        // Host-facing: a partner asks the service of that name about the body, as the kind of service it was registered.
        public static string Ask(string name, CharacterBody body)
        {
            services.TryGetValue(name, out var service);
            if (service is Func<CharacterBody, int>) return Count(name, body).ToString();
            if (service is Func<CharacterBody, List<Vector3>>)
            {
                string places = string.Join(" ", Places(name, body));
                return places.Length > 0 ? places : "none";
            }
            return Check(name, body).ToString();
        }

        public static void On(string signalName, Action<Signal> handler)
        {
            handlers.TryGetValue(signalName, out var all);
            handlers[signalName] = all + handler;
        }

        public static void Raise(string signalName, Signal signal)
        {
            Engine.Log($"kizuna signal: {signalName} from {Kind(signal.source)} to {(signal.other ? Kind(signal.other) : "none")} ({signal.value})");
            if (handlers.TryGetValue(signalName, out var all))
            {
                all(signal);
            }
        }

        public static void ShowWhile(BuffDef buff, GameObject visual)
        {
            TempVisualEffectAPI.AddTemporaryVisualEffect(visual, body => body.HasBuff(buff));
        }

        internal static string Kind(CharacterBody body) => body.name.Replace("(Clone)", "");

        static bool Alive(CharacterBody body) => body && body.healthComponent && body.healthComponent.alive;

        // Host-facing too.
        public static IEnumerable<CharacterBody> Living(string bodyName) =>
            CharacterBody.readOnlyInstancesList.Where(body => Alive(body) && Kind(body) == bodyName);

        public static bool ArePartners(CharacterBody a, CharacterBody b) =>
            Alive(a) && Alive(b) && a != b && a.teamComponent.teamIndex == b.teamComponent.teamIndex;

        public static List<CharacterBody> Partners(CharacterBody body, string partnerBodyName) =>
            Living(partnerBodyName).Where(partner => ArePartners(body, partner)).ToList();

        public static bool AnyPair(string bodyA, string bodyB) =>
            Living(bodyA).Any(a => Partners(a, bodyB).Count > 0);

        public static void Thread(CharacterBody from, CharacterBody to)
        {
            Engine.Log($"kizuna thread: {Kind(from)} -> {Kind(to)}");
        }

        // The world below the point, looked for from up above it to down under it; the point itself when there is none.
        public static Vector3 Ground(Vector3 point, float up, float down) =>
            Physics.Raycast(point + Vector3.up * up, Vector3.down, out RaycastHit hit, up + down, LayerIndex.world.mask, QueryTriggerInteraction.Ignore) ? hit.point : point;

        public static Vector3 Level(Vector3 direction, Vector3 fallback)
        {
            direction.y = 0f;
            return direction.sqrMagnitude > 0.0001f ? direction.normalized : fallback;
        }

        public static Transform Anchor(GameObject bodyObject, string name) =>
            anchors.TryGetValue((bodyObject, name), out var anchor) ? anchor : null;

        public static void Publish(GameObject bodyObject, string name, Transform anchor) => anchors[(bodyObject, name)] = anchor;

        static CharacterBody NearestEnemy(CharacterBody body) =>
            CharacterBody.readOnlyInstancesList
                .Where(other => Alive(other) && TeamManager.IsTeamEnemy(body.teamComponent.teamIndex, other.teamComponent.teamIndex))
                .OrderBy(other => (other.footPosition - body.footPosition).sqrMagnitude).FirstOrDefault();

        // Host-facing: starts the combo for the body and its first living partner of that name, on the
        // nearest enemy. Each of the two with a part registered for the combo plays it on its Body machine.
        public static bool StartBond(string comboName, CharacterBody body, string partnerBodyName)
        {
            CharacterBody partner = Partners(body, partnerBodyName).FirstOrDefault();
            CharacterBody enemy = partner ? NearestEnemy(body) : null;
            if (!enemy || !parts.TryGetValue(comboName, out var byBody))
            {
                return false;
            }
            Vector3 target = enemy.footPosition;
            // Both partners share one frame: from between them toward the target.
            Vector3 forward = Level(target - (body.footPosition + partner.footPosition) * 0.5f, body.transform.forward);
            foreach (var (one, other) in new[] { (body, partner), (partner, body) })
            {
                if (!byBody.TryGetValue(Kind(one), out Type type))
                {
                    continue;
                }
                var part = (KizunaPart)Activator.CreateInstance(type);
                part.Join(KizunaCombo.all[comboName], other, target, forward);
                EntityStateMachine.FindByCustomName(one.gameObject, "Body").SetNextState(part);
                if (characters.TryGetValue(Kind(one), out var character))
                {
                    Engine.Log($"kizuna bond: {comboName} by {Kind(one)}{(character.shown(one) ? " (form shown)" : "")} with {Kind(other)} on {Kind(enemy)}");
                    if (character.chargeEffect)
                    {
                        EffectManager.SpawnEffect(character.chargeEffect, new EffectData { origin = one.corePosition, rootObject = one.gameObject }, true);
                    }
                }
            }
            return true;
        }

        // Host-facing: the first living body of that name raises the signal at its nearest enemy.
        public static bool RaiseBy(string signalName, string partnerBodyName, float value)
        {
            CharacterBody source = Living(partnerBodyName).FirstOrDefault();
            CharacterBody enemy = source ? NearestEnemy(source) : null;
            if (!enemy)
            {
                return false;
            }
            Raise(signalName, new Signal { source = source, other = enemy, point = enemy.corePosition, value = value });
            return true;
        }
    }
}
