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

namespace KinematicCharacterController
{
    public partial class KinematicCharacterMotor : UnityEngine.MonoBehaviour
    {
        public void ForceUnground(float time = 0.1f) => throw null;
        public void SetPosition(Vector3 position, bool bypassInterpolation = true) => throw null;
    }
}
