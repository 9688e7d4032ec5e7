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

namespace On.RoR2
{
    public static partial class SkinDef
    {
        public static event SkinDef.hook_Awake Awake;
        public delegate void orig_Awake(global::RoR2.SkinDef self);
        public delegate void hook_Awake(orig_Awake orig, global::RoR2.SkinDef self);
    }
}
