// Stand-in for RoR2's ChildLocator (named children of a model) and the HG and RoR2.Networking namespaces the mod imports.
using System;
using UnityEngine;

public partial class ChildLocator : MonoBehaviour
{
    public NameTransformPair[] transformPairs = new NameTransformPair[0];

    public Transform FindChild(string childName) => Array.Find(transformPairs, p => p.name == childName).transform;

    public partial struct NameTransformPair
    {
        public string name;
        public Transform transform;
    }
}

namespace HG { public static partial class HGArrayUtilities { } }
namespace RoR2.Networking { public partial class NetworkManagerSystem { } }
