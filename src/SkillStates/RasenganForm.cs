/*
 * Holds the body in place while the orb grows in the palm from 30% to full size, over a time
 * shortened by attack speed, and then hands over to the next state. The authority searches for a
 * target once at entry, and when the time is up it moves to a strike at that target if it is
 * valid, or to a dash if not. The orb is kept on the shared RasenganCast, so the state that
 * follows can clear it.
 */
using EntityStates;
using MinatoMod.Survivors.Minato.Components;
using RoR2;
using UnityEngine;

namespace MinatoMod.Survivors.Minato.SkillStates
{
    // Charging. The orb grows in the palm while the cast holds; once it has formed this becomes the
    // strike, or a dash if nothing was marked.
    public class RasenganForm : BaseSkillState, IRasenganState
    {
        const float startScale = 0.3f;

        HiraishinTarget target;
        RasenganCast cast;
        float formTime;

        protected virtual float OrbScale => MinatoStaticValues.rasenganOrbScale;
        protected virtual GameObject OrbPrefab => MinatoAssets.rasenganOrbPrefab;

        public override void OnEnter()
        {
            base.OnEnter();

            cast = RasenganCast.Get(gameObject);

            if (isAuthority)
            {
                // The target is fixed here; turning during the charge does not change it.
                target = HiraishinMarks.Find(characterBody, GetAimRay(), MinatoStaticValues.rasenganMarkRange, MinatoStaticValues.rasenganMarkAngle, false);
                SkillCancel.CancelCombo(gameObject);
            }

            // Example: a form duration of 0.5 at attack speed 2 gives 0.25 s.
            formTime = MinatoStaticValues.rasenganFormDuration / attackSpeedStat;
            PlayCrossfade("FullBody, Override", "RasenganForm", "Roll.playbackRate", formTime, 0.05f);
            Util.PlaySound(MinatoSounds.rasenganForm, gameObject);

            // Any orb left from an earlier cast is removed before the new one is parented to the
            // palm.
            cast.Clear();
            Transform palm = FindModelChild("RasenganPoint");
            if (palm && OrbPrefab)
            {
                cast.orb = Object.Instantiate(OrbPrefab, palm);
                cast.orb.transform.localPosition = Vector3.zero;
                cast.orb.transform.localRotation = Quaternion.identity;
                cast.orb.transform.localScale = Vector3.one * OrbScale * startScale;
            }

            StartAimMode(1f);
        }

        public override void Update()
        {
            base.Update();

            // Halfway through formTime the scale is OrbScale times 0.65, halfway between 0.3 and
            // 1; Clamp01 holds it at full size after that.
            if (cast && cast.orb) cast.orb.transform.localScale =
                Vector3.one * Mathf.Lerp(OrbScale * startScale, OrbScale, Mathf.Clamp01(fixedAge / formTime));
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            StartAimMode(0.5f);

            if (characterDirection) characterDirection.moveVector = GetAimRay().direction;

            if (!isAuthority) return;

            if (characterMotor)
            {
                // Rooted while gathering, but falling is left alone: a ground state clamps the body
                // downward every frame, which would turn charging in the air into a fast fall.
                characterMotor.moveDirection = Vector3.zero;
                if (!characterMotor.isGrounded)
                {
                    Vector3 v = characterMotor.velocity;
                    // Falling speed is capped at 3, which slows descent while the charge gathers.
                    v.y = Mathf.Max(v.y, -3f);
                    characterMotor.velocity = v;
                }
            }

            if (fixedAge >= formTime)
            {
                outer.SetNextState(target.Valid ? Strike(target) : Dash());
            }
        }

        /// <summary>
        /// Subclasses can swap in their own strike or dash types through these two methods.
        /// </summary>
        protected virtual RasenganStrike Strike(HiraishinTarget at) => RasenganStrike.To<RasenganStrike>(at);
        protected virtual RasenganDash Dash() => new RasenganDash();

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.PrioritySkill;
    }
}
