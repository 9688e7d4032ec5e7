// Stand-in for KizunaMod's bond parts: the state a partner plays in a combo, and each combo's values.
using System.Collections.Generic;
using System.Globalization;
using RoR2;
using UnityEngine;

namespace KizunaMod
{
    public partial class KizunaCombo
    {
        // The combos' values: times in seconds from the start, sizes in metres, damage as coefficients.
        // "damage" and "radius" are the final blast's, "duration" is when every part of the combo ends.
        internal static readonly Dictionary<string, KizunaCombo> all = new Dictionary<string, KizunaCombo>
        {
            ["DoubleRasengan"] = new KizunaCombo("damage 14 radius 9 duration 2.8 minatoSide 2 standDistance 6 minatoBack 1 kunaiSide 6 clashSide 1.5 " +
                "throw 0.2 kunaiFlight 0.25 form 0.6 vanish 1.2 appear 1.5 clash 1.9 burst 2.3"),
            ["HiraishinRasenShuriken"] = new KizunaCombo("damage 15 radius 10 duration 2.9 minatoSide 2 standDistance 6 stopCount 4 stopRadius 3.5 " +
                "kunai 0.2 kunaiFlight 0.3 catch 0.8 hops 1.1 hopInterval 0.2 final 2 explode 2.4 sphereShare 0.6"),
            ["LightningCage"] = new KizunaCombo("damage 14 radius 9 duration 2.8 minatoSide 2 standDistance 6 kunaiCount 5 ringRadius 5 " +
                "ring 0.2 kunaiFlight 0.3 fence 0.7 cuts 0.9 cutCount 5 cutInterval 0.18 cutReach 4 cutDamage 1.2 kirin 1.9 strike 2.3"),
            ["BlackKunai"] = new KizunaCombo("damage 14 radius 10 duration 2.9 minatoSide 2 standDistance 6 throw 0.2 release 0.45 stick 0.7 " +
                "senko 0.9 hopCount 4 hopInterval 0.2 hopRadius 2.5 hopReach 4 hopDamage 1.5 end 1.8 endSide 3 endBefore 6 pillar 2.1 burst 2.4"),
            ["YinYang"] = new KizunaCombo("damage 14 radius 9 duration 3.2 minatoSide 2 standDistance 6 kunaiCount 3 kunaiRing 5 orbitRadius 4 " +
                "kunai 0.2 kunaiFlight 0.3 yin 0.5 vanish 1 appear 1.3 diveHeight 10 meet 1.7 halfHeight 1 diveDamage 3 " +
                "cuts 1.9 cutCount 3 cutInterval 0.15 cutRadius 4 cutDamage 1.2 merge 2.4 burst 2.7"),
            ["OutOfTime"] = new KizunaCombo("damage 14 radius 9 duration 3.1 standSide 2 standDistance 6 kunai 0.2 kunaiFlight 0.25 " +
                "rounds 4 spotRadius 2.5 flash 0.6 flashInterval 0.2 away 1.4 echoes 1.6 echoInterval 0.1 echoRadius 3 echoDamage 1.5 burst 2.6"),
            ["CrystalRasengan"] = new KizunaCombo("damage 15 radius 10 duration 3.1 minatoSide 2 standDistance 6 form 0.2 " +
                "climb 0.8 arms 4 armInterval 0.25 armReach 3 armBase 2 armRise 1.5 climbDamage 1.2 top 1.8 towerHeight 9 dive 2.2 impact 2.6"),
            ["FlashCleaver"] = new KizunaCombo("damage 14 radius 8 duration 2.9 minatoSide 2 standDistance 6 kunai 0.2 marked 0.6 markAhead 4 " +
                "hops 3 hopStart 0.9 hopTravel 0.3 hopSpan 3 cutRadius 3.5 flashDamage 1.5 toss 1.9 slam 2.4"),
        };

        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        KizunaCombo(string table)
        {
            string[] words = table.Split(' ');
            for (int i = 0; i < words.Length; i += 2)
            {
                values[words[i]] = float.Parse(words[i + 1], CultureInfo.InvariantCulture);
            }
        }

        public float this[string key] => values[key];
        public float radius => values["radius"];
    }

    public abstract partial class KizunaPart : EntityStates.BaseState
    {
        protected KizunaCombo combo;
        protected Vector3 target;
        protected Vector3 forward;
        protected Vector3 right;
        protected CharacterBody partner;

        // The clock at the last tick and at this one, so each mark is passed on one tick only.
        float before;
        float now = -1f;
        bool hidden;

        internal void Join(KizunaCombo combo, CharacterBody partner, Vector3 target, Vector3 forward)
        {
            this.combo = combo;
            this.partner = partner;
            this.target = target;
            this.forward = forward;
            right = Vector3.Cross(Vector3.up, forward);
        }

        public override void OnEnter()
        {
            base.OnEnter();
            // The part moves him itself, in the air as on the ground.
            CharacterGravityParameters gravity = characterMotor.gravityParameters;
            gravity.channeledAntiGravityGranterCount++;
            characterMotor.gravityParameters = gravity;
            characterMotor.moveDirection = Vector3.zero;
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            before = now;
            now = fixedAge;
            if ((combo == null || fixedAge >= combo["duration"]) && isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override void OnExit()
        {
            SetHidden(false);
            CharacterGravityParameters gravity = characterMotor.gravityParameters;
            gravity.channeledAntiGravityGranterCount--;
            characterMotor.gravityParameters = gravity;
            base.OnExit();
        }

        protected Vector3 Frame(float side, float ahead = 0f, float up = 0f) =>
            target + right * side + forward * ahead + Vector3.up * up;

        protected bool Passed(string mark) => before < combo[mark] && now >= combo[mark];

        protected void Hold()
        {
            characterMotor.velocity = Vector3.zero;
        }

        // Follows the point with his feet, as fast as speed allows.
        protected void Track(Vector3 point, float speed)
        {
            Vector3 way = point - characterBody.footPosition;
            characterMotor.velocity = way.normalized * Mathf.Min(speed, way.magnitude / Time.fixedDeltaTime);
        }

        // Runs over the level toward the point at the speed, keeping his height.
        protected void MoveToward(Vector3 point, float speed)
        {
            Vector3 way = point - characterBody.footPosition;
            way.y = 0f;
            characterMotor.velocity = way.normalized * Mathf.Min(speed, way.magnitude / Time.fixedDeltaTime);
        }

        protected Vector3 Appear(Vector3 feet)
        {
            TeleportHelper.TeleportBody(characterBody, feet);
            characterMotor.velocity = Vector3.zero;
            return characterBody.footPosition;
        }

        protected void Face(Vector3 direction)
        {
            characterDirection.forward = direction;
            characterDirection.moveVector = direction;
        }

        protected BlastAttack FinalBlast(DamageTypeCombo damageType) => new BlastAttack
        {
            attacker = gameObject,
            inflictor = gameObject,
            teamIndex = GetTeam(),
            position = target,
            radius = combo.radius,
            baseDamage = damageStat * combo["damage"],
            crit = RollCrit(),
            procCoefficient = 1f,
            damageType = damageType,
            falloffModel = BlastAttack.FalloffModel.None,
            attackerFiltering = AttackerFiltering.NeverHitSelf,
        };

        // Hidden: his model is not drawn and nothing can hurt him.
        protected void SetHidden(bool hide)
        {
            if (hide == hidden)
            {
                return;
            }
            hidden = hide;
            Transform model = GetModelTransform();
            CharacterModel characterModel = model ? model.GetComponent<CharacterModel>() : null;
            if (characterModel)
            {
                characterModel.invisibilityCount += hide ? 1 : -1;
            }
            if (hide)
            {
                characterBody.AddBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
            else
            {
                characterBody.RemoveBuff(RoR2Content.Buffs.HiddenInvincibility);
            }
        }
    }
}
