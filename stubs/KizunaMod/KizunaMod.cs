// ===== KizunaMod (another mod) =====
namespace KizunaMod {
    using System;
    using System.Collections.Generic;
    using RoR2;
    using UnityEngine;
    public static partial class Kizuna {
        public partial class Signal { public CharacterBody source; public CharacterBody other; public Vector3 point; public float value; }
        public static GameObject KuramaCloak;   // TYPE UNKNOWN: only passed to ShowWhile
        public static void RegisterCharacter(string bodyName, Func<CharacterBody, bool> shown, GameObject chargeEffect) { }
        public static void RegisterPart<T>(string comboName, string bodyName) where T : KizunaPart { }
        public static void RegisterCheck(string name, Func<CharacterBody, bool> check) { }
        public static void RegisterCount(string name, Func<CharacterBody, int> count) { }
        public static void RegisterPlaces(string name, Func<CharacterBody, List<Vector3>> places) { }
        public static void Share(string name, GameObject effectPrefab) { }
        public static void On(string signalName, Action<Signal> handler) { }
        public static void Raise(string signalName, Signal signal) { }
        public static void ShowWhile(BuffDef buff, GameObject visual) { }
        public static bool AnyPair(string bodyA, string bodyB) => false;
        public static bool ArePartners(CharacterBody a, CharacterBody b) => false;
        public static List<CharacterBody> Partners(CharacterBody body, string partnerBodyName) => null;
        public static IEnumerable<Vector3> Places(string name, CharacterBody body) => null;
        public static bool Check(string name, CharacterBody body) => false;
        public static void Thread(CharacterBody from, CharacterBody to) { }
        public static Vector3 Ground(Vector3 point) => default;
        public static Vector3 Ground(Vector3 point, float up, float down) => default;
        public static Vector3 Level(Vector3 direction, Vector3 fallback) => default;
        public static Transform Anchor(GameObject bodyObject, string name) => null;
        public static void Publish(GameObject bodyObject, string name, Transform anchor) { }
    }
    // NAME UNKNOWN (never spelled in the code): type of KizunaPart.combo
    public partial class KizunaCombo {
        public float this[string key] => 0;
        public float radius => 0;
    }
    public abstract partial class KizunaPart : EntityStates.BaseState {
        protected KizunaCombo combo;
        protected Vector3 target;
        protected Vector3 forward;
        protected Vector3 right;
        protected CharacterBody partner;
        protected Vector3 Frame(float side, float ahead = 0f, float up = 0f) => default;
        protected bool Passed(string mark) => false;
        protected void Hold() { }
        protected void Track(Vector3 point, float speed) { }
        protected void MoveToward(Vector3 point, float speed) { }
        protected Vector3 Appear(Vector3 feet) => default;
        protected void Face(Vector3 direction) { }
        protected BlastAttack FinalBlast(DamageTypeCombo damageType) => null;
        protected void SetHidden(bool hidden) { }
    }
    public static partial class KizunaCombos {
        public static Vector3 BlackKunaiHop(KizunaCombo combo, Vector3 target, Vector3 forward, int k) => default;
        public static Vector3 CageKunai(KizunaCombo combo, Vector3 target, Vector3 forward, int i) => default;
        public static int CageCutEnd(KizunaCombo combo, int k) => 0;
        public static Vector3 FlashMarkPoint(KizunaCombo combo, Vector3 target, Vector3 forward) => default;
        public static int FlashHopCount(KizunaCombo combo) => 0;
        public static float FlashHopTime(KizunaCombo combo, int k) => 0;
        public static void FlashHop(KizunaCombo combo, Vector3 target, Vector3 forward, int k, out Vector3 enter, out Vector3 exit) { enter = default; exit = default; }
        public static Vector3 OutOfTimeSpot(KizunaCombo combo, Vector3 target, Vector3 forward, int round, bool ground) => default;
        public static Vector3 ShurikenStop(KizunaCombo combo, Vector3 target, Vector3 forward, int k) => default;
        public static int TowerCount(KizunaCombo combo) => 0;
        public static float TowerClimb(KizunaCombo combo, int i) => 0;
        public static Vector3 TowerMirror(KizunaCombo combo, Vector3 target, Vector3 forward, int i) => default;
        public static Vector3 TowerOut(KizunaCombo combo, Vector3 forward, int i) => default;
        public static Vector3 TowerTop(KizunaCombo combo, Vector3 target) => default;
    }
    public static partial class KizunaMarks {
        public static R2API.DamageAPI.ModdedDamageType enton;     // TYPE UNKNOWN: only passed to Mark
        public static R2API.DamageAPI.ModdedDamageType longStun;  // TYPE UNKNOWN: only passed to Mark
        public static void Mark(BlastAttack attack, R2API.DamageAPI.ModdedDamageType mark) { }
    }
    public static partial class KizunaGifts {
        public static IEnumerable<CharacterBody> Givers(string bodyName) => null;
        public static bool Receives(CharacterBody giver, CharacterBody receiver) => false;
        public static void Teleport(CharacterBody body, Vector3 feet, Vector3 face) { }
        public static void Give(CharacterBody giver, CharacterBody receiver, float duration) { }
    }
    public static partial class KizunaKit {
        public static bool IsDot(DamageInfo damageInfo) => false;
        public static bool Ready(CharacterBody body, string key, string kind, float cooldown) => false;
    }
}



