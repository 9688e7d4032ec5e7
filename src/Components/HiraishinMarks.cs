/*
 * Static helpers for a teleport-to-mark mechanic, running mostly on the server. They consume
 * mark-buff stacks on enemies, pick a jump target from what the caster aims at, and compute a
 * landing spot where the caster's capsule fits. Spend and Absorb clear stacks, refund cooldowns
 * once, and then notify SealRelease, MinatoKizuna and SealStats. The Find family scores every
 * candidate by its angle from the aim ray, so a candidate only replaces the current pick when it
 * lies closer to the crosshair. PlaceBy and PlaceAt produce a raw position and pass it to Fit,
 * which corrects it against world geometry using linecasts, depenetration, a ring search and a
 * fallback through Short.
 */
using System.Collections.Generic;
using System.Linq;
using KizunaMod;
using MinatoMod.Survivors.Minato.Bonds;
using MinatoMod.Survivors.Minato.KyuubiMode;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace MinatoMod.Survivors.Minato.Components
{
    public static class HiraishinMarks
    {
        /// <summary>
        /// Upper bound on the wall hits Crossings counts along one segment; InOpen treats reaching
        /// this bound as open.
        /// </summary>
        private const int crossingsCap = 12;

        /// <summary>
        /// Runs only on the server. The cooldown refund happens only when the enemy held at least
        /// one stack, but SealRelease.Begin is called regardless, so `extra` alone can drive a
        /// release. Example: 3 stacks and extra 1 give Begin 4, while Arrived and the stats both
        /// get 3.
        /// </summary>
        public static void Spend(CharacterBody minato, CharacterBody enemy, DamageSource source, int extra = 0)
        {
            if (!NetworkServer.active || !enemy || !MinatoBuffs.markBuff)
                return;
            int seals = enemy.GetBuffCount(MinatoBuffs.markBuff);
            if (seals > 0)
            {
                enemy.ClearTimedBuffs(MinatoBuffs.markBuff);
                if (minato && minato.skillLocator)
                    minato.skillLocator.DeductCooldownFromAllSkillsServer(MinatoStaticValues.markSpentCooldown);
            }
            SealRelease.Begin(minato, enemy, seals + extra, source);
            MinatoKizuna.Arrived(minato, enemy, seals);
            // Special maps to "Senko", Utility to "Hiraishin", and every other source to "M2".
            SealStats.Count(source == DamageSource.Special ? "Senko" : source == DamageSource.Utility ? "Hiraishin" : "M2",
                seals);
        }

        /// <summary>
        /// Not server-gated, since it only reads stacks. SealedAround skips `enemy`, so the enemy's
        /// own stacks, added first, are not counted twice.
        /// </summary>
        public static int SealsAround(TeamIndex team, CharacterBody enemy, Vector3 point, float radius)
        {
            if (!MinatoBuffs.markBuff)
                return 0;
            int count = enemy ? enemy.GetBuffCount(MinatoBuffs.markBuff) : 0;
            foreach (CharacterBody b in SealedAround(team, enemy, point, radius))
                count += b.GetBuffCount(MinatoBuffs.markBuff);
            return count;
        }

        /// <summary>
        /// Clears stacks on every marked non-team body near the point, plus the enemy. The enemy is
        /// added explicitly because SealedAround excludes it. The cooldown refund is applied once
        /// however many bodies were cleared. The stats are counted even when nothing was absorbed.
        /// </summary>
        public static void Absorb(CharacterBody minato, CharacterBody enemy, Vector3 point, float radius)
        {
            if (!NetworkServer.active || !MinatoBuffs.markBuff)
                return;
            int seals = 0;
            // Without a caster, the team defaults to Player, so player bodies are never absorbed.
            List<CharacterBody> targets = SealedAround(minato ? minato.teamComponent.teamIndex : TeamIndex.Player,
                enemy, point, radius);
            if (enemy && enemy.HasBuff(MinatoBuffs.markBuff))
                targets.Add(enemy);
            foreach (CharacterBody body in targets)
            {
                seals += body.GetBuffCount(MinatoBuffs.markBuff);
                body.ClearTimedBuffs(MinatoBuffs.markBuff);
            }
            if (seals > 0 && minato && minato.skillLocator)
                minato.skillLocator.DeductCooldownFromAllSkillsServer(MinatoStaticValues.markSpentCooldown);
            SealStats.Count("Rasengan", seals);
            if (enemy)
                MinatoKizuna.Arrived(minato, enemy, seals);
        }

        /// <summary>
        /// Keeps live, marked bodies that are off `team` and are not `except`. The range test adds
        /// each body's own radius, so a large body counts once its edge reaches the sphere.
        /// Example: radius 5, body radius 2, core 6.5 away, which is within 7, so the body is
        /// included.
        /// </summary>
        private static List<CharacterBody> SealedAround(TeamIndex team, CharacterBody except, Vector3 point, float radius)
        {
            List<CharacterBody> bodies = new List<CharacterBody>();
            foreach (CharacterBody body in CharacterBody.readOnlyInstancesList)
            {
                if (!body || body == except || !body.healthComponent || !body.healthComponent.alive
                    || !body.teamComponent || body.teamComponent.teamIndex == team || !body.HasBuff(MinatoBuffs.markBuff))
                    continue;
                if (Vector3.Distance(body.corePosition, point) > radius + body.radius)
                    continue;
                bodies.Add(body);
            }
            return bodies;
        }

        /// <summary>
        /// A body counts as marked with the mark buff. Without the buff, it is marked only when the
        /// Kizuna pair "MinatoBody"/"SasukeMangekyouBody" is active and Kizuna.Check passes for
        /// that body.
        /// </summary>
        public static bool IsMarked(CharacterBody body)
        {
            if (!body)
                return false;
            if (MinatoBuffs.markBuff && body.HasBuff(MinatoBuffs.markBuff))
                return true;
            return Kizuna.AnyPair("MinatoBody", "SasukeMangekyouBody")
                   && Kizuna.Check("SasukeMangekyou.Marked", body);
        }

        /// <summary>
        /// Among the caster's kunai still in flight and within range, this picks the one with the
        /// latest bornAt. The range test compares squared lengths. Because the skip uses `&lt;`, a
        /// tie goes to the kunai later in HiraishinKunai.all.
        /// </summary>
        public static HiraishinTarget FindFlying(CharacterBody body, float range)
        {
            HiraishinTarget target = new HiraishinTarget();
            if (!body || KyuubiContent.IsExhausted(body))
                return target;
            GameObject owner = body.gameObject;
            float born = float.NegativeInfinity;
            foreach (HiraishinKunai kunai in HiraishinKunai.all)
            {
                if (!kunai || kunai.Owner != owner || !kunai.Flying || kunai.bornAt < born)
                    continue;
                if ((kunai.transform.position - body.corePosition).sqrMagnitude > range * range)
                    continue;
                born = kunai.bornAt;
                target.kunai = kunai;
                target.catching = true;
            }
            return target;
        }

        /// <summary>
        /// One score, `best`, starts at the cone limit and is shared by four passes: kunai, marked
        /// enemy, partner clones, then allies. Kunai, clones and allies replace the pick on an
        /// equal or smaller angle. The enemy pass needs a strictly smaller angle. Each replacement
        /// nulls the earlier fields, so at most one of kunai, enemy and ally is set.
        /// </summary>
        public static HiraishinTarget Find(CharacterBody body, Ray aim, float range, float angle, bool allies = false)
        {
            HiraishinTarget target = new HiraishinTarget();
            if (!body || KyuubiContent.IsExhausted(body))
                return target;
            float best = angle;
            GameObject owner = body.gameObject;
            foreach (HiraishinKunai kunai in HiraishinKunai.all)
            {
                if (!kunai || kunai.Owner != owner || !kunai.IsMark)
                    continue;
                Vector3 delta = kunai.transform.position - aim.origin;
                float distance = delta.magnitude;
                if (distance > range || distance < 0.5f)
                    continue;
                float cone = Vector3.Angle(aim.direction, delta);
                if (cone > best || !InSight(aim.origin, kunai.transform.position))
                    continue;
                best = cone;
                target.kunai = kunai;
            }
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = range,
                maxAngleFilter = angle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(owner);
            // Results arrive sorted by angle, so only the first live marked hurt box matters. If
            // its recomputed angle does not beat the kunai, no later result can, and the loop
            // stops.
            foreach (HurtBox hurtBox in search.GetResults())
            {
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive
                    || !IsMarked(hurtBox.healthComponent.body))
                    continue;
                float cone = Vector3.Angle(aim.direction, hurtBox.transform.position - aim.origin);
                if (cone >= best)
                    break;
                best = cone;
                target.kunai = null;
                target.enemy = hurtBox;
                break;
            }
            // Clones are considered whether or not `allies` is set. Like allies, they are skipped
            // when closer than 1 unit to the aim origin.
            foreach (CharacterBody clone in MinatoKizuna.PartnerClones(body))
            {
                if (!clone.mainHurtBox)
                    continue;
                Vector3 delta = clone.corePosition - aim.origin;
                float distance = delta.magnitude;
                if (distance > range || distance < 1f)
                    continue;
                float cone = Vector3.Angle(aim.direction, delta);
                if (cone > best || !InSight(aim.origin, clone.corePosition))
                    continue;
                best = cone;
                target.kunai = null;
                target.enemy = null;
                target.ally = clone.mainHurtBox;
            }
            if (!allies)
                return target;
            foreach (CharacterBody ally in Allies(body))
            {
                if (!ally.mainHurtBox)
                    continue;
                Vector3 delta = ally.corePosition - aim.origin;
                float distance = delta.magnitude;
                if (distance > range || distance < 1f)
                    continue;
                float cone = Vector3.Angle(aim.direction, delta);
                if (cone > best || !InSight(aim.origin, ally.corePosition))
                    continue;
                best = cone;
                target.kunai = null;
                target.enemy = null;
                target.ally = ally.mainHurtBox;
            }
            return target;
        }

        /// <summary>
        /// Lazily yields live player-controlled bodies on the caster's team, excluding the caster.
        /// The team falls back to Player without a team component.
        /// </summary>
        public static IEnumerable<CharacterBody> Allies(CharacterBody body)
        {
            TeamIndex team = body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player;
            foreach (CharacterBody ally in CharacterBody.readOnlyInstancesList)
            {
                if (!ally || ally == body || !ally.isPlayerControlled
                    || !ally.teamComponent || ally.teamComponent.teamIndex != team
                    || !ally.healthComponent || !ally.healthComponent.alive)
                    continue;
                yield return ally;
            }
        }

        /// <summary>
        /// Unlike Find, there is no mark requirement and no exhaustion check. It returns the first
        /// live enemy with a body in angle order, within range, cone and line of sight. If none
        /// qualifies, the target is empty.
        /// </summary>
        public static HiraishinTarget AimedEnemy(CharacterBody body, Ray aim, float range, float angle)
        {
            HiraishinTarget target = new HiraishinTarget();
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player),
                filterByLoS = true,
                searchOrigin = aim.origin,
                searchDirection = aim.direction,
                sortMode = BullseyeSearch.SortMode.Angle,
                maxDistanceFilter = range,
                maxAngleFilter = angle
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(body.gameObject);
            foreach (HurtBox hurtBox in search.GetResults())
            {
                if (!hurtBox || !hurtBox.healthComponent || !hurtBox.healthComponent.alive)
                    continue;
                if (!hurtBox.healthComponent.body)
                    continue;
                target.enemy = hurtBox;
                break;
            }
            return target;
        }

        /// <summary>
        /// The ray hits world and precise entity colliders but not the caster's own. A live
        /// non-team hurt box becomes the enemy. Any other hit yields a point 0.3 off the surface
        /// along its normal, and a miss yields the point at full range. Either `enemy` or `atPoint`
        /// ends up set.
        /// </summary>
        public static HiraishinTarget AimedPoint(CharacterBody body, Ray aim, float range)
        {
            HiraishinTarget target = new HiraishinTarget();
            if (Util.CharacterRaycast(body.gameObject, aim, out RaycastHit hit, range,
                    LayerIndex.world.mask | LayerIndex.entityPrecise.mask, QueryTriggerInteraction.Ignore))
            {
                HurtBox hurtBox = hit.collider ? hit.collider.GetComponent<HurtBox>() : null;
                if (hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive
                    && hurtBox.teamIndex != body.teamComponent.teamIndex)
                {
                    target.enemy = hurtBox;
                    return target;
                }
                target.atPoint = true;
                target.point = hit.point + hit.normal * 0.3f;
            }
            else
            {
                target.atPoint = true;
                target.point = aim.GetPoint(range);
            }
            return target;
        }

        /// <summary>
        /// Points within 0.6 always count as visible. Otherwise the world ray stops 0.5 short of
        /// the target, so a surface the target rests on or is embedded in does not block it.
        /// </summary>
        public static bool InSight(Vector3 from, Vector3 to)
        {
            Vector3 delta = to - from;
            float distance = delta.magnitude;
            if (distance < 0.6f)
                return true;
            return !Physics.Raycast(from, delta / distance, distance - 0.5f,
                LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Returns up to `count` live marked enemies, nearest first, in every direction (a
        /// 180-degree cone) and ignoring line of sight. A count of 0 yields an empty list.
        /// </summary>
        public static List<HurtBox> MarkedNear(CharacterBody body, float range, int count)
        {
            BullseyeSearch search = new BullseyeSearch
            {
                teamMaskFilter = TeamMask.GetEnemyTeams(body.teamComponent ? body.teamComponent.teamIndex : TeamIndex.Player),
                filterByLoS = false,
                searchOrigin = body.corePosition,
                searchDirection = Vector3.forward,
                sortMode = BullseyeSearch.SortMode.Distance,
                maxDistanceFilter = range,
                maxAngleFilter = 180f
            };
            search.RefreshCandidates();
            search.FilterOutGameObject(body.gameObject);
            return search.GetResults()
                .Where(hurtBox => hurtBox && hurtBox.healthComponent && hurtBox.healthComponent.alive
                                  && IsMarked(hurtBox.healthComponent.body))
                .Take(count)
                .ToList();
        }

        /// <summary>
        /// The direction is the flattened line from `from` to the enemy core. It falls back to the
        /// caster's facing when that line is shorter than 0.1 horizontally. The raw point sits
        /// enemy radius plus jumpBehind past the core.
        /// </summary>
        public static Vector3 PlaceBy(CharacterBody self, CharacterBody enemy, Vector3 from, out Vector3 facing)
        {
            Vector3 core = enemy.corePosition;
            Vector3 toward = core - from;
            toward.y = 0f;
            toward = toward.sqrMagnitude > 0.01f
                ? toward.normalized
                : (self.characterDirection ? self.characterDirection.forward : self.transform.forward);
            float reach = enemy.radius + MinatoStaticValues.jumpBehind;
            Vector3 point = core + toward * reach;
            // A wall between the core and the point pulls the point back 0.6 from the wall. If
            // that leaves less than enemy radius + 0.4, it flips to the near side. Example: radius
            // 1 and a wall 1.2 away leave 0.6, which is under 1.4, so the caster lands in front.
            if (Physics.Linecast(core, point, out RaycastHit wall, LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                point = wall.point - toward * 0.6f;
                if ((point - core).magnitude < enemy.radius + 0.4f)
                    point = core - toward * reach;
            }
            // The offset turns a core-height point into a feet position. For a grounded enemy, the
            // feet snap to the floor within 5 units below a spot 1 above the point.
            Vector3 offset = self.footPosition - self.corePosition;
            Vector3 feet = point + offset;
            if (enemy.characterMotor && enemy.characterMotor.isGrounded
                && Physics.Raycast(point + Vector3.up, Vector3.down, out RaycastHit floor, 5f,
                    LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                feet = floor.point;
            feet = Fit(self, feet, core);
            // Facing is taken from the final core position toward the enemy and flattened. If that
            // is degenerate, -toward is used.
            facing = core - (feet - offset);
            facing.y = 0f;
            facing = facing.sqrMagnitude > 0.01f ? facing.normalized : -toward;
            return feet;
        }

        /// <summary>
        /// Facing follows the horizontal line of travel. The landing spot starts 0.6 back along the
        /// travel line from the kunai, or 0.6 up when `from` coincides with it. It snaps to a floor
        /// at most 0.7 below. Fit receives a point 0.3 back as its reachable reference.
        /// </summary>
        public static Vector3 PlaceAt(CharacterBody self, Vector3 kunai, Vector3 from, out Vector3 facing)
        {
            Vector3 delta = kunai - from;
            Vector3 flat = new Vector3(delta.x, 0f, delta.z);
            facing = flat.sqrMagnitude > 0.01f
                ? flat.normalized
                : (self.characterDirection ? self.characterDirection.forward : self.transform.forward);
            Vector3 onto = delta.sqrMagnitude > 0.01f ? -delta.normalized : Vector3.up;
            Vector3 landing = kunai + onto * 0.6f;
            if (Physics.Raycast(landing + Vector3.up * 0.5f, Vector3.down, out RaycastHit floor, 1.2f,
                    LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
                landing = floor.point;
            return Fit(self, landing, kunai + onto * 0.3f);
        }

        /// <summary>
        /// Holds at most 16 colliders per depenetration pass; any further overlaps are not returned
        /// by the non-alloc query.
        /// </summary>
        private static readonly Collider[] overlaps = new Collider[16];

        /// <summary>
        /// `clear` is a point on the reachable side. Linecasts from it to the lower and upper
        /// sphere centres first correct the feet: floor-like hits (normal y above 0.6) become the
        /// standing point, walls push out by the radius, and ceilings drop the head below. The feet
        /// are then lifted out of ground and depenetrated. The result is accepted if the mid-body
        /// is in the open as seen from the caster's core; otherwise a ring search runs, and Short
        /// is the last resort.
        /// </summary>
        public static Vector3 Fit(CharacterBody self, Vector3 feet, Vector3 clear)
        {
            CapsuleCollider hull = self.characterMotor ? self.characterMotor.capsuleCollider : null;
            if (!hull)
                return feet;
            int walls = LayerIndex.world.mask;
            // The 0.05 padding makes every fit check slightly larger than the real hull. The
            // height is at least one full diameter.
            float radius = hull.radius + 0.05f;
            float height = Mathf.Max(hull.height, radius * 2f) + 0.05f;
            if (Physics.Linecast(clear, feet + Vector3.up * radius, out RaycastHit hit, walls, QueryTriggerInteraction.Ignore))
                feet = hit.normal.y > 0.6f ? hit.point : hit.point + hit.normal * radius - Vector3.up * radius;
            if (Physics.Linecast(clear, feet + Vector3.up * (height - radius), out hit, walls, QueryTriggerInteraction.Ignore))
                feet = hit.normal.y < -0.6f
                    ? hit.point - Vector3.up * height
                    : hit.point + hit.normal * radius - Vector3.up * (height - radius);
            feet = OutOfGround(feet, height);
            // Moves the feet to the capsule's centre, so ComputePenetration tests the hull at the
            // candidate position.
            Vector3 hullOffset = hull.transform.TransformPoint(hull.center) - self.footPosition;
            // Each of up to four passes adds every overlap's push-out vector plus 0.06. The loop
            // stops early once nothing overlaps or the shove is under 0.01 long.
            for (int pass = 0; pass < 4; pass++)
            {
                if (!Overlaps(feet, radius, height))
                    break;
                int hitCount = Physics.OverlapCapsuleNonAlloc(feet + Vector3.up * radius,
                    feet + Vector3.up * (height - radius), radius, overlaps, walls, QueryTriggerInteraction.Ignore);
                Vector3 shove = Vector3.zero;
                for (int i = 0; i < hitCount; i++)
                {
                    Collider other = overlaps[i];
                    if (Physics.ComputePenetration(hull, feet + hullOffset, hull.transform.rotation,
                            other, other.transform.position, other.transform.rotation,
                            out Vector3 direction, out float depth))
                        shove += direction * (depth + 0.06f);
                }
                if (shove.sqrMagnitude < 0.0001f)
                    break;
                feet += shove;
            }
            Vector3 core = self.corePosition;
            Vector3 half = Vector3.up * (height * 0.5f);
            if (!Overlaps(feet, radius, height) && InOpen(core, feet + half))
                return feet;
            // When `clear` itself is open from the core, ring candidates must also have an
            // unobstructed line from `clear`. Otherwise that requirement is dropped.
            bool direct = InOpen(core, clear);
            // Rings of 1, 2 and 3.5 units, each with 8 headings 45 degrees apart, nearest ring
            // first. Each step drops to a floor within 3 units below a point 1.5 above it.
            foreach (float distance in new[] { 1f, 2f, 3.5f })
                for (int i = 0; i < 8; i++)
                {
                    Vector3 step = feet + Quaternion.AngleAxis(45f * i, Vector3.up) * Vector3.forward * distance;
                    if (Physics.Raycast(step + Vector3.up * 1.5f, Vector3.down, out RaycastHit floor, 3f,
                            walls, QueryTriggerInteraction.Ignore))
                        step = floor.point;
                    if (Overlaps(step, radius, height) || !InOpen(core, step + half))
                        continue;
                    if (direct && Physics.Linecast(clear, step + half, walls, QueryTriggerInteraction.Ignore))
                        continue;
                    return step;
                }
            return Short(self, feet + half, core, radius, height);
        }

        /// <summary>
        /// Walks from a toward b, stepping 0.02 past each world hit and counting the hits, up to
        /// the cap. A ray that starts inside a collider, or leaves geometry through faces it does
        /// not hit, registers fewer hits in that direction; InOpen relies on this.
        /// </summary>
        private static int Crossings(Vector3 a, Vector3 b)
        {
            Vector3 delta = b - a;
            float distance = delta.magnitude;
            if (distance < 0.05f)
                return 0;
            Vector3 direction = delta / distance;
            int count = 0;
            while (count < crossingsCap && distance > 0f
                   && Physics.Raycast(a, direction, out RaycastHit hit, distance,
                       LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                count++;
                float stride = hit.distance + 0.02f;
                a += direction * stride;
                distance -= stride;
            }
            return count;
        }

        /// <summary>
        /// Compares crossing counts in both directions. Example: a point behind one thin wall gives
        /// 1 each way, so it is open. A point inside solid gives 1 forward and 0 back, so it is
        /// not. Zero crossings, or reaching the cap, also count as open.
        /// </summary>
        public static bool InOpen(Vector3 trusted, Vector3 point)
        {
            int crossing = Crossings(trusted, point);
            if (crossing == 0 || crossing >= crossingsCap)
                return true;
            return Crossings(point, trusted) >= crossing;
        }

        /// <summary>
        /// Searches along the line from the trusted core toward the goal. A floor-like first hit
        /// with room for the capsule is returned. Otherwise the search is limited to that hit, and
        /// it steps back one unit at a time, starting radius + 0.3 short of the limit and going at
        /// most 8 units. If nothing fits, the current feet are kept, as they are when the goal is
        /// within 0.1.
        /// </summary>
        private static Vector3 Short(CharacterBody self, Vector3 goal, Vector3 trusted, float radius, float height)
        {
            Vector3 half = Vector3.up * (height * 0.5f);
            Vector3 delta = goal - trusted;
            float distance = delta.magnitude;
            if (distance < 0.1f)
                return self.footPosition;
            Vector3 direction = delta / distance;
            if (Physics.Raycast(trusted, direction, out RaycastHit hit, distance,
                    LayerIndex.world.mask, QueryTriggerInteraction.Ignore))
            {
                if (hit.normal.y > 0.6f && !Overlaps(hit.point, radius, height))
                    return hit.point;
                distance = hit.distance;
            }
            for (float d = radius + 0.3f; d < distance && d < 8f; d++)
            {
                Vector3 feet = trusted + direction * (distance - d) - half;
                if (!Overlaps(feet, radius, height))
                    return feet;
            }
            return self.footPosition;
        }

        /// <summary>
        /// The 0.03 shrink keeps a capsule that merely touches the floor or a wall from counting as
        /// overlapping.
        /// </summary>
        private static bool Overlaps(Vector3 feet, float radius, float height)
        {
            return Physics.CheckCapsule(feet + Vector3.up * radius, feet + Vector3.up * (height - radius),
                radius - 0.03f, LayerIndex.world.mask, QueryTriggerInteraction.Ignore);
        }

        /// <summary>
        /// Feet with ground within 5.7 below them are left alone. Otherwise, a ray from 40 above
        /// looks for an upward surface between the feet and feet + height + 1.5, meaning the feet
        /// are under the ground, and lifts them onto it.
        /// </summary>
        private static Vector3 OutOfGround(Vector3 feet, float height)
        {
            int walls = LayerIndex.world.mask;
            if (Physics.Raycast(feet + Vector3.up * 0.3f, Vector3.down, 6f, walls, QueryTriggerInteraction.Ignore))
                return feet;
            if (Physics.Raycast(feet + Vector3.up * 40f, Vector3.down, out RaycastHit hit, 39.95f,
                    walls, QueryTriggerInteraction.Ignore)
                && hit.normal.y > 0.5f && hit.point.y > feet.y + 0.05f
                && hit.point.y < feet.y + height + 1.5f)
                return hit.point;
            return feet;
        }
    }
}
