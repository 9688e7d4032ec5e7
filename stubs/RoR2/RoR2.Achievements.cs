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

namespace RoR2.Achievements
{
    public abstract partial class BaseAchievement
    {
        public virtual BodyIndex LookUpRequiredBodyIndex() => throw null;
        public virtual void OnBodyRequirementBroken() => throw null;
        public virtual void OnBodyRequirementMet() => throw null;
        public void SetServerTracked(bool shouldTrack) => throw null;
    }
    public partial class BaseServerAchievement
    {
        public void Grant() => throw null;
        public virtual void OnInstall() => throw null;
        public virtual void OnUninstall() => throw null;
    }
}
