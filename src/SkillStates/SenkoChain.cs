/*
 * Runs a special skill state that chooses a chain of enemies, throws a homing kunai at each, then
 * blinks the character from one target to the next at fixed intervals and strikes each with a
 * blast. The authority picks the targets once in OnEnter and sends them to other clients as
 * HurtBoxReferences through OnSerialize and OnDeserialize. Every peer then runs the same timeline
 * in FixedUpdate: the throw at releaseAt, each hop at HopAt, and the exit at endAt. HomingKunai is
 * a visual-only component that flies each thrown kunai along a bending curve that follows its
 * target.
 */
using System.Collections.Generic;
using System.Linq;
using MinatoMod.Modules;
using MinatoMod.Survivors.Minato.Components;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using EntityStates;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
namespace MinatoMod.Survivors.Minato.SkillStates
{
    public class SenkoChain : BaseSkillState
    {
        /// <summary>
        /// MaxChain both caps the search results and sets the length that a short chain is padded
        /// up to.
        /// </summary>
        private const int MaxChain = MinatoStaticValues.senkoMaxTargets;
        private float throwDuration;
        private float releaseAt;
        private static readonly Color rim = new Color(2.6f, 2.0f, 0.5f, 1f);
        private static readonly Color fill = new Color(0.3f, 0.24f, 0.05f, 0.45f);
        /// <summary>
        /// Index i here and in targetReferences name the same target, because Pick and the padding
        /// loop always add to both lists together.
        /// </summary>
        private List<HurtBox> targets = new List<HurtBox>();
        private readonly List<HurtBoxReference> targetReferences = new List<HurtBoxReference>();
        private float hop;
        private float endAt;
        private bool thrown;
        /// <summary>
        /// struck walks the target list, including skipped dead entries, while hopsDone counts only
        /// real hops and alone drives HopAt timing.
        /// </summary>
        private int struck;
        private int hopsDone;
        private float lastHopAt;
        private Vector3 lastCore;
        private Vector3 facing;
        /// <summary>
        /// For example, with releaseAt 0.2, a kunai flight of 0.3 and hop 0.15, hop 0 lands at 0.5
        /// and hop 2 at 0.8, so each blink follows its kunai's arrival.
        /// </summary>
        private float HopAt(int index)
        {
            return releaseAt + MinatoStaticValues.senkoKunaiFlight + hop * index;
        }

        public override void OnEnter()
        {
            base.OnEnter();
            if (isAuthority)
            {
                // An exhausted body skips the search, so it falls into the empty-target branch
                // below.
                if (!KyuubiContent.IsExhausted(characterBody)) Pick();
                if (targets.Count == 0)
                {
                    // Refunds the special stock spent on activation, so a throw with no targets
                    // costs nothing.
                    if (skillLocator && skillLocator.special) skillLocator.special.AddOneStock();
                    outer.SetNextStateToMain();
                    return;
                }
                SkillCancel.CancelCombo(gameObject);
            }
            else targets = targetReferences.Select(reference => reference.ResolveHurtBox()).ToList();
            throwDuration = MinatoStaticValues.senkoThrowDuration / attackSpeedStat;
            releaseAt = throwDuration * MinatoStaticValues.senkoThrowRelease;
            // Attack speed shortens hops only between 1x and 2x; at 3x attack speed hop is still
            // halved.
            hop = MinatoStaticValues.senkoHopTime / Mathf.Clamp(attackSpeedStat, 1f, 2f);
            // endAt starts as the time of the last planned hop plus a linger, and FixedUpdate may
            // later pull it earlier.
            endAt = HopAt(targets.Count - 1) + MinatoStaticValues.senkoLinger;
            lastCore = characterBody.corePosition;
            facing = GetAimRay().direction;
            // Facing is flattened to yaw only. Aiming straight up leaves it near zero, and
            // FixedUpdate then skips turning.
            facing.y = 0;

            // The buff is added only on the server and outlasts the state by 0.3 seconds.
            if (NetworkServer.active)
                characterBody.AddTimedBuff(RoR2Content.Buffs.HiddenInvincibility, endAt + 0.3f);
            Components.LaunchFlight.Begin(characterBody, true);

            PlayCrossfade("FullBody, Override", "SenkoThrow", "Roll.playbackRate", throwDuration, 0.05f);
            Util.PlaySound(MinatoSounds.kunaiThrow, gameObject);
            StormVoice.Say(gameObject, MinatoVoiceLines.Senko, 1f, true);
            StartAimMode(endAt, false);
        }

        private void Pick()
        {
            Ray aim = GetAimRay();
            Vector3 eye = characterBody.corePosition;
            // The 180 degree angle filter accepts enemies in any direction, and Angle sorting puts
            // the ones nearest the aim first; line of sight is checked below with InSight instead.
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(GetTeam()),
                filterByLoS = false,
                searchOrigin = eye,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = MinatoStaticValues.senkoRange,
                maxAngleFilter = 180f
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(gameObject);

            // one hurtbox per body; without this a body with several hurtboxes
            // takes several hits from one throw
            List<HurtBox> enemies = search.GetResults()
                .Where(hurtBox => hurtBox
                    && hurtBox.healthComponent
                    && hurtBox.healthComponent.alive
                    && hurtBox.healthComponent.body
                    && HiraishinMarks.InSight(eye, hurtBox.healthComponent.body.corePosition))
                .GroupBy(hurtBox => hurtBox.healthComponent)
                .Select(group => group.First())
                .OrderBy(hurtBox => HiraishinMarks.IsMarked(hurtBox.healthComponent.body) ? 0 : 1)
                .Take(MaxChain)
                .ToList();

            // his own marks count as enemies even if the search missed a
            // marked target; at most twelve in all
            foreach (HurtBox hurtBox in HiraishinMarks.MarkedNear(characterBody, range: MinatoStaticValues.senkoMarkedRange, count: MinatoStaticValues.senkoMaxHops))
            {
                // The cap here is senkoMaxHops rather than MaxChain, so marked targets can push
                // the list past MaxChain.
                if (enemies.Count >= MinatoStaticValues.senkoMaxHops) break;
                if (!enemies.Any(other => other.healthComponent == hurtBox.healthComponent))
                    enemies.Add(hurtBox);
            }

            // Greedy nearest-neighbour ordering: each target is the closest remaining one to the
            // previous target, starting from the character. This keeps blinks short instead of
            // following the search order.
            Vector3 at = eye;
            while (enemies.Count > 0)
            {
                HurtBox next = enemies.OrderBy(hurtBox => (hurtBox.healthComponent.body.corePosition - at).sqrMagnitude).First();
                enemies.Remove(next);
                targets.Add(next);
                targetReferences.Add(HurtBoxReference.FromHurtBox(next));
                at = next.healthComponent.body.corePosition;
            }
            int found = targets.Count;
            // A chain already at or over MaxChain, or an empty one, is not padded.
            if (found > 0 && found < MaxChain)
            {
                // a thin chain repeats its targets, bosses first
                List<int> filler = Enumerable.Range(0, found)
                    .OrderBy(i => targets[i].healthComponent.body.isBoss || targets[i].healthComponent.body.isChampion ? 0 : 1)
                    .ToList();
                int n = 0;
                while (targets.Count < MaxChain)
                {
                    int source = filler[n % filler.Count];
                    targets.Add(targets[source]);
                    // References are padded in step so that OnSerialize sends the padded chain.
                    targetReferences.Add(targetReferences[source]);
                    n++;
                }
            }
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (isAuthority && characterMotor)
            {
                // Holds the character still on the authority for the whole state; hops move it by
                // teleport only.
                characterMotor.moveDirection = Vector3.zero;
                characterMotor.velocity = Vector3.zero;
            }
            // The threshold skips a near-zero facing left by aiming straight up or down.
            if (characterDirection && facing.sqrMagnitude > 0.01f) characterDirection.forward = facing;

            if (!thrown && fixedAge >= releaseAt)
            {
                thrown = true;
                Throw();
            }
            // The loop can fire several hops in one tick when fixedAge has passed more than one
            // hop time. A dead entry advances struck but not hopsDone, so the next target is tried
            // against the same time.
            while (struck < targets.Count && fixedAge >= HopAt(hopsDone))
            {
                // a foe who died another way gets no blink and no slash;
                // the chain does not wait for it to fire on nothing
                if (!Alive(targets[struck])) { struck++; continue; }
                HopTo(struck);
                struck++;
                hopsDone++;
                lastHopAt = fixedAge;
            }
            // Min means this only ever shortens the state: once nothing alive remains, it ends a
            // linger after the last hop, or after release if no hop happened.
            if (thrown && !AnyLeft()) endAt = Mathf.Min(endAt, Mathf.Max(lastHopAt, releaseAt) + MinatoStaticValues.senkoLinger);
            // Only the authority leaves the state; other peers follow through the state machine.
            if (isAuthority && fixedAge >= endAt) outer.SetNextStateToMain();
        }

        private static bool Alive(HurtBox target)
        {
            return target && target.healthComponent && target.healthComponent.alive;
        }

        private bool AnyLeft()
        {
            // Checks only entries not yet reached by the hop loop.
            for (int i = struck; i < targets.Count; i++)
                if (Alive(targets[i])) return true;
            return false;
        }

        private void Throw()
        {
            Transform tip = FindModelChild("KunaiTip");
            // Falls back to the body's core when the model has no KunaiTip child.
            Vector3 from = tip ? tip.position : characterBody.corePosition;
            for (int i = 0; i < targets.Count; i++)
            {
                if (!targets[i]) continue;
                // Each kunai's flight grows with its index, so later kunai land later; padded
                // repeats get their own kunai.
                HomingKunai.Launch(from, targets[i], flight: MinatoStaticValues.senkoKunaiFlight + MinatoStaticValues.senkoKunaiStagger * i, index: i);
            }
            if (MinatoAssets.flashEffect)
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = from, scale = 0.8f }, false);
        }

        private void HopTo(int index)
        {
            HurtBox hurtBox = targets[index];
            CharacterBody enemy = hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive ? hurtBox.healthComponent.body : null;
            if (!enemy) return;
            // PlaceBy gives a foot-level spot. Adding the core-to-foot offset gives the core
            // position used for effects and the next hop's start.
            Vector3 spot = HiraishinMarks.PlaceBy(characterBody, enemy, lastCore, out Vector3 hopFacing);
            Vector3 arrive = spot + (characterBody.corePosition - characterBody.footPosition);
            Afterimage.Spawn(gameObject, rim, fill, lifetime: 0.45f);
            if (MinatoAssets.flashEffect)
            {
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = lastCore, scale = 1.3f }, false);
                EffectManager.SpawnEffect(MinatoAssets.flashEffect, new EffectData { origin = arrive, scale = 1.6f }, false);
            }
            FlashStreak.Create(lastCore, arrive, 0.45f, 0.3f);
            lastCore = arrive;
            facing = hopFacing;
            if (isAuthority && characterMotor)
            {
                // Turns the foot-level spot into a transform position by adding the transform's
                // offset from the feet.
                characterMotor.Motor.SetPosition(
                    spot + (transform.position - characterBody.footPosition), true);
                characterMotor.velocity = Vector3.zero;
            }
            if (characterDirection) characterDirection.forward = facing;
            // Alternates two strike animations by chain index, lasting at least 0.3 seconds.
            PlayCrossfade("FullBody, Override", (index % 2 == 0) ? "SenkoCut" : "HiraishinStrike",
                "Roll.playbackRate", Mathf.Max(hop * 1.6f, 0.3f), 0.02f);
            KunaiTrail.Emit(gameObject, hop);
            if (MinatoAssets.senkoSlashEffect)
                EffectManager.SpawnEffect(MinatoAssets.senkoSlashEffect, new EffectData
                {
                    origin = enemy.corePosition,
                    rotation = Quaternion.LookRotation(facing) * Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(-50f, 50f)),
                    scale = Mathf.Clamp(enemy.radius, 1f, 4f)
                }, false);
            Util.PlaySound(MinatoSounds.senkoCut, gameObject);
            // Spending marks runs only on the server, while the damage below runs only on the
            // authority.
            if (NetworkServer.active) HiraishinMarks.Spend(characterBody, enemy, DamageSource.Special, MinatoStaticValues.senkoKunaiSeals);
            if (isAuthority)
            {
                BlastAttack attack = new BlastAttack
                {
                    attacker = gameObject,
                    inflictor = gameObject,
                    teamIndex = GetTeam(),
                    attackerFiltering = AttackerFiltering.NeverHitSelf,
                    position = enemy.corePosition,
                    radius = Mathf.Max(MinatoStaticValues.senkoRadius, enemy.radius * 0.8f),
                    falloffModel = BlastAttack.FalloffModel.None,
                    baseDamage = MinatoStaticValues.senkoDamageCoefficient * damageStat,
                    baseForce = 400f,
                    crit = RollCrit(),
                    damageType = DamageTypeCombo.GenericSpecial,
                    procCoefficient = 1f
                };
                MinatoDamage.Senko(attack);
                attack.Fire();
                if (MinatoAssets.senkoHitSound)
                    EffectManager.SimpleSoundEffect(MinatoAssets.senkoHitSound.index, enemy.corePosition, true);
                HiraishinArrival.Seal(spot, 2f, true);
            }
        }

        public override void OnExit()
        {
            PlayCrossfade("FullBody, Override", "HiraishinLand", "Roll.playbackRate", 0.3f, 0.05f);
            base.OnExit();
        }

        /// <summary>
        /// Only death can interrupt the chain once it starts.
        /// </summary>
        public override InterruptPriority GetMinimumInterruptPriority() { return InterruptPriority.Death; }

        public override void OnSerialize(NetworkWriter writer)
        {
            base.OnSerialize(writer);
            // Writes the count and then each reference; OnDeserialize must read them back in this
            // same order.
            writer.Write(targetReferences.Count);
            for (int i = 0; i < targetReferences.Count; i++)
                targetReferences[i].Write(writer);
        }

        public override void OnDeserialize(NetworkReader reader)
        {
            base.OnDeserialize(reader);
            int count = reader.ReadInt32();
            // Clearing first keeps a second deserialize from appending a duplicate chain.
            targetReferences.Clear();
            for (int i = 0; i < count; i++)
            {
                HurtBoxReference reference = new HurtBoxReference();
                reference.Read(reader);
                targetReferences.Add(reference);
            }
        }
    }

    /// <summary>
    /// Drives a spawned kunai model along a quadratic Bezier from its launch point to a moving goal
    /// over a fixed flight time. It only plays visuals and deals no damage.
    /// </summary>
    public class HomingKunai : MonoBehaviour
    {
        private HurtBox target;
        private Vector3 from;
        private Vector3 bend;
        private Vector3 lastPoint;
        private float flight;
        private float age;

        public static void Launch(Vector3 from, HurtBox target, float flight, int index)
        {
            // Does nothing if the prefab or target is missing, so that kunai is simply not shown.
            if (!MinatoAssets.kunaiVisualPrefab || !target) return;
            HomingKunai kunai = Object.Instantiate(MinatoAssets.kunaiVisualPrefab, from, Quaternion.identity).AddComponent<HomingKunai>();
            kunai.target = target;
            kunai.from = from;
            kunai.lastPoint = from;
            // The 0.05 floor keeps the flight from being zero, which would divide by zero in
            // Update.
            kunai.flight = Mathf.Max(0.05f, flight);
            // Indexes 0, 1, 2, 3 give side offsets of +1.5, -1.5, +2.0, -2.0, so kunai fan out on
            // alternate sides and widen by 0.5 per pair.
            float side = ((index % 2 == 0) ? 1f : -1f) * (1.5f + 0.5f * (index / 2));
            Vector3 delta = target.transform.position - from;
            // The cross product with up gives a horizontal axis across the throw line, using
            // forward when the target sits on the launch point.
            Vector3 axis = Vector3.Cross(delta.sqrMagnitude > 0.01f ? delta.normalized : Vector3.forward, Vector3.up);
            kunai.bend = axis * side + Vector3.up * 1.2f;
        }

        private Vector3 Goal()
        {
            CharacterBody body = target && target.healthComponent ? target.healthComponent.body : null;
            // Falls back to the hurtbox transform and then to the last drawn point, so a destroyed
            // target leaves the kunai finishing where it was.
            return body ? body.corePosition : (target ? target.transform.position : lastPoint);
        }

        private void Update()
        {
            age += Time.deltaTime;
            float t = Mathf.Clamp01(age / flight);
            Vector3 goal = Goal();
            // The control point is rebuilt each frame from the current goal, so the curve bends
            // toward a moving target.
            Vector3 control = (from + goal) * 0.5f + bend;
            // Standard quadratic Bezier: t = 0 gives from, t = 1 gives the goal, and t = 0.5 lies
            // between them pulled toward the control point.
            Vector3 point = (1f - t) * (1f - t) * from + 2f * (1f - t) * t * control + t * t * goal;
            Vector3 moved = point - lastPoint;
            if (moved.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(moved) * Quaternion.Euler(0f, 0f, age * 1440f);
            transform.position = point;
            lastPoint = point;
            if (t >= 1f)
            {
                if (MinatoAssets.kunaiHitEffect)
                    EffectManager.SpawnEffect(MinatoAssets.kunaiHitEffect, new EffectData { origin = point, scale = 1f }, false);
                Destroy(gameObject, 0.02f);
                // Disabling stops Update at once, so the hit effect spawns only once before the
                // delayed destroy.
                enabled = false;
            }
        }
    }
}
