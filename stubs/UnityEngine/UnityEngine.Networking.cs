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

namespace UnityEngine.Networking
{
    public partial class NetworkReader
    {
        public GameObject ReadGameObject() => throw null;
        public Vector3 ReadVector3() => throw null;
        public bool ReadBoolean() => throw null;
        public byte ReadByte() => throw null;
        public int ReadInt32() => throw null;
    }
    public static partial class NetworkServer
    {
        public static bool active { get; set; }
    }
    public partial class NetworkWriter
    {
        public void Write(GameObject value) => throw null;
        public void Write(Vector3 value) => throw null;
        public void Write(bool value) => throw null;
        public void Write(byte value) => throw null;
        public void Write(int value) => throw null;
    }
    public partial class NetworkBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
