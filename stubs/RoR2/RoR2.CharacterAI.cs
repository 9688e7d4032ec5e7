using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Rendering;
using UnityEngine.ResourceManagement.AsyncOperations;
using TMPro;
using RoR2;
using RoR2.Audio;
using RoR2.Skills;
using RoR2.UI;
using RoR2.Projectile;
using RoR2.Achievements;
using RoR2.CharacterAI;
using EntityStates;
using KinematicCharacterController;
using R2API;
using Object = UnityEngine.Object;

namespace RoR2.CharacterAI
{
    public partial class AISkillDriver : UnityEngine.MonoBehaviour
    {
        public AISkillDriver.AimType aimType;
        public AISkillDriver.ButtonPressType buttonPressType;
        public AISkillDriver.MovementType movementType;
        public AISkillDriver.TargetType moveTargetType;
        public SkillSlot skillSlot;
        public bool activationRequiresAimConfirmation;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresTargetLoS;
        public bool requireSkillReady;
        public bool selectionRequiresAimTarget;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresTargetLoS;
        public float maxDistance;
        public float minDistance;
        public float moveInputScale;
        public int maxTimesSelected;
        public string customName;
        public enum AimType : int
        {
            AtMoveTarget = 1,
        }
        public enum ButtonPressType : int
        {
            Hold = 0,
            TapContinuous = 2,
        }
        public enum MovementType : int
        {
            ChaseMoveTarget = 1,
        }
        public enum TargetType : int
        {
            CurrentEnemy = 0,
        }
    }
    public partial class BaseAI : UnityEngine.MonoBehaviour
    {
        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
    }
}
