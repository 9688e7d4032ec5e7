// Stand-in for KizunaMod's combo geometry, damage marks, gifts between partners and its small kit.
using System.Collections.Generic;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;

namespace KizunaMod
{
    // Every spot is laid out around the target in the combo's frame, from the combo's values.
    public static partial class KizunaCombos
    {
        static Vector3 Around(Vector3 forward, float degrees, float distance) =>
            Quaternion.AngleAxis(degrees, Vector3.up) * forward * distance;

        static int Count(KizunaCombo combo, string key) => Mathf.Max(1, Mathf.RoundToInt(combo[key]));

        static Vector3 Ground(Vector3 point) => Kizuna.Ground(point, 3f, 6f);

        // Each hop crosses the target and turns a little further, so the hops criss-cross it.
        public static Vector3 BlackKunaiHop(KizunaCombo combo, Vector3 target, Vector3 forward, int k) =>
            Ground(target + Around(forward, k * (180f + 180f / Count(combo, "hopCount")), combo["hopRadius"]));

        // A ring of kunai round the target, the first on the near side.
        public static Vector3 CageKunai(KizunaCombo combo, Vector3 target, Vector3 forward, int i) =>
            Ground(target + Around(forward, 180f + 360f * i / Count(combo, "kunaiCount"), combo["ringRadius"]));

        // The cuts run from kunai to kunai across the ring, as a star, starting at the first kunai.
        public static int CageCutEnd(KizunaCombo combo, int k)
        {
            int count = Count(combo, "kunaiCount");
            return (k + 1) * Mathf.Max(1, (count - 1) / 2) % count;
        }

        public static Vector3 FlashMarkPoint(KizunaCombo combo, Vector3 target, Vector3 forward) =>
            Ground(target + forward * combo["markAhead"]);

        public static int FlashHopCount(KizunaCombo combo) => Count(combo, "hops");

        public static float FlashHopTime(KizunaCombo combo, int k) => combo["hopStart"] + k * combo["hopTravel"];

        // Hop k goes through the target, from one side at hopSpan to the other.
        public static void FlashHop(KizunaCombo combo, Vector3 target, Vector3 forward, int k, out Vector3 enter, out Vector3 exit)
        {
            Vector3 side = Around(forward, k * (180f + 180f / FlashHopCount(combo)), combo["hopSpan"]);
            enter = target + side;
            exit = target - side;
        }

        public static Vector3 OutOfTimeSpot(KizunaCombo combo, Vector3 target, Vector3 forward, int round, bool ground)
        {
            Vector3 spot = target + Around(forward, 180f + 360f * round / Count(combo, "rounds"), combo["spotRadius"]);
            return ground ? Ground(spot) : spot;
        }

        public static Vector3 ShurikenStop(KizunaCombo combo, Vector3 target, Vector3 forward, int k) =>
            Ground(target + Around(forward, 360f * k / Count(combo, "stopCount"), combo["stopRadius"]));

        public static int TowerCount(KizunaCombo combo) => Mathf.RoundToInt(combo["arms"]);

        public static float TowerClimb(KizunaCombo combo, int i) => combo["climb"] + i * combo["armInterval"];

        // The tower's arms point out all round it, each tip higher than the one before.
        public static Vector3 TowerOut(KizunaCombo combo, Vector3 forward, int i) =>
            Around(forward, 180f + 360f * i / TowerCount(combo), 1f);

        public static Vector3 TowerMirror(KizunaCombo combo, Vector3 target, Vector3 forward, int i) =>
            target + TowerOut(combo, forward, i) * combo["armReach"] + Vector3.up * (combo["armBase"] + i * combo["armRise"]);

        public static Vector3 TowerTop(KizunaCombo combo, Vector3 target) => target + Vector3.up * combo["towerHeight"];
    }

    // The marks only tag the hit; what they do to the victim is told in one line.
    public static partial class KizunaMarks
    {
        public static DamageAPI.ModdedDamageType enton = DamageAPI.ReserveDamageType();
        public static DamageAPI.ModdedDamageType longStun = DamageAPI.ReserveDamageType();

        static KizunaMarks()
        {
            GlobalEventManager.onServerDamageDealt += report =>
            {
                if (report.damageInfo.HasModdedDamageType(enton))
                {
                    Engine.Log($"kizuna enton: {Kizuna.Kind(report.victimBody)} burns");
                }
                if (report.damageInfo.HasModdedDamageType(longStun))
                {
                    Engine.Log($"kizuna long stun: {Kizuna.Kind(report.victimBody)}");
                }
            };
        }

        public static void Mark(BlastAttack attack, DamageAPI.ModdedDamageType mark) => attack.AddModdedDamageType(mark);
    }

    public static partial class KizunaGifts
    {
        public static IEnumerable<CharacterBody> Givers(string bodyName) => Kizuna.Living(bodyName);

        public static bool Receives(CharacterBody giver, CharacterBody receiver) => Kizuna.ArePartners(giver, receiver);

        public static void Teleport(CharacterBody body, Vector3 feet, Vector3 face)
        {
            TeleportHelper.TeleportBody(body, feet);
            body.characterDirection.forward = Kizuna.Level(face, body.characterDirection.forward);
        }

        // The gift is the bond's sign between the two: the thread shows for that long; it grants nothing.
        public static void Give(CharacterBody giver, CharacterBody receiver, float duration)
        {
            Engine.Log($"kizuna gift: {Kizuna.Kind(giver)} -> {Kizuna.Kind(receiver)}, the thread shown {duration:0.##} s");
        }
    }

    public static partial class KizunaKit
    {
        // The game's damage-over-time flag, which the stand-in's DamageType leaves out.
        const DamageType dot = (DamageType)0x40000;

        static readonly Dictionary<(CharacterBody, string, string), float> readyAt = new Dictionary<(CharacterBody, string, string), float>();

        // Over time: a tick flagged so, or damage from a lingering zone.
        public static bool IsDot(DamageInfo damageInfo) =>
            (damageInfo.damageType.damageType & dot) != 0 || (damageInfo.inflictor && damageInfo.inflictor.GetComponent<ProjectileDotZone>());

        public static bool Ready(CharacterBody body, string key, string kind, float cooldown)
        {
            if (readyAt.TryGetValue((body, key, kind), out float at) && Time.time < at)
            {
                return false;
            }
            readyAt[(body, key, kind)] = Time.time + cooldown;
            return true;
        }
    }
}
