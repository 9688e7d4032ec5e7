// Stand-in for RoR2's sound bank loader: loads its banks on Start, each bank once.
using System.Collections.Generic;
using UnityEngine;

namespace RoR2.WwiseUtils
{
    public partial class SoundbankLoader : MonoBehaviour
    {
        static readonly HashSet<string> loaded = new HashSet<string>();
        public string[] soundbankStrings;

        void Start()
        {
            foreach (var bank in soundbankStrings) if (loaded.Add(bank)) Engine.Log("soundbank: " + bank);
        }
    }
}
