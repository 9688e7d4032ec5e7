/*
 * Holds animator layer and parameter names, plus strike tables for the ground and air combos in
 * the normal and Kurama forms, with each strike paired to its damage windows. Resolve lets a
 * caller ask for a state and fall back to another one when the layer does not contain it.
 */
using UnityEngine;
using RoR2;

namespace MinatoMod.Survivors.Minato
{
    // Animation support shared by the skill states.
    public static class MinatoAnimator
    {
        // Animator layer and playback-rate parameter names.
        public const string FullBody = "FullBody, Override";
        public const string Rate = "Roll.playbackRate";
        public const string Gesture = "Gesture, Override";
        public const string GestureRate = "ThrowBomb.playbackRate";
        public const string FaceLayer = "Face, Override";
        public const string Kyuubi = "Kyuubi";

        /// <summary>
        /// starts[i] and ends[i] bound the i-th hit window, so the two arrays have the same length,
        /// with one or two windows per strike in these tables. In every entry, earlyExit lies at or
        /// after the end of the last window.
        /// </summary>
        public struct Blow { public string state; public float[] starts; public float[] ends; public float earlyExit;
            public Blow(string state, float[] starts, float[] ends, float earlyExit) { this.state = state; this.starts = starts; this.ends = ends; this.earlyExit = earlyExit; } }

        // The state to play: the fallback when the state is not in the layer.
        public static string Resolve(Animator animator, string layerName, string stateName, string fallbackStateName)
        {
            // A missing animator yields the requested name unchanged, with no fallback.
            if (!animator) return stateName;
            int index = animator.GetLayerIndex(layerName);
            // GetLayerIndex gives -1 for an unknown layer name.
            if (index < 0) return fallbackStateName;
            // The check uses the hash of the name. For example, asking for KcmStrike1 with Kunai1
            // as the fallback returns Kunai1 when that layer lacks KcmStrike1.
            if (!animator.HasState(index, Animator.StringToHash(stateName))) return fallbackStateName;
            return stateName;
        }

        // Strike animations and their damage windows, as fractions 0-1 of
        // each state's normalized time.
        public static readonly Blow[] combo =
        {
            new Blow("Kunai1", new[] { 19f / 100f }, new[] { 44f / 100f }, 0.6f),
            new Blow("Kunai2", new[] { 21f / 100f, 53f / 100f }, new[] { 47f / 100f, 84f / 100f }, 0.85f),
            new Blow("Kunai3", new[] { 21f / 100f, 57f / 100f }, new[] { 43f / 100f, 71f / 100f }, 0.78f),
            new Blow("Kunai4", new[] { 17f / 100f, 57f / 100f }, new[] { 39f / 100f, 87f / 100f }, 0.9f)
        };
        /// <summary>
        /// AirKunai1 hits twice, from 0.04 to 0.29 and from 0.36 to 0.57 of its length, so its
        /// first window opens almost at once.
        /// </summary>
        public static readonly Blow[] air =
        {
            new Blow("AirKunai1", new[] { 4f / 100f, 36f / 100f }, new[] { 29f / 100f, 57f / 100f }, 0.65f),
            new Blow("AirKunai2", new[] { 17f / 100f, 56f / 100f }, new[] { 44f / 100f, 83f / 100f }, 0.85f),
            new Blow("AirKunai3", new[] { 47f / 100f }, new[] { 76f / 100f }, 0.85f)
        };

        // The same windows for the Kurama form's strikes.
        public static readonly Blow[] kcmCombo =
        {
            new Blow("KcmStrike1", new[] { 29f / 100f }, new[] { 50f / 100f }, 0.65f),
            new Blow("KcmStrike2", new[] { 31f / 100f, 63f / 100f }, new[] { 44f / 100f, 88f / 100f }, 0.88f),
            new Blow("KcmStrike3", new[] { 29f / 100f, 57f / 100f }, new[] { 50f / 100f, 71f / 100f }, 0.78f),
            new Blow("KcmStrike4", new[] { 15f / 100f, 50f / 100f }, new[] { 35f / 100f, 70f / 100f }, 0.85f)
        };
        /// <summary>
        /// KcmAir3's two windows, 0.15 to 0.30 and 0.75 to 0.90, leave a long gap between its hits.
        /// </summary>
        public static readonly Blow[] kcmAir =
        {
            new Blow("KcmAir1", new[] { 33f / 100f }, new[] { 58f / 100f }, 0.7f),
            new Blow("KcmAir2", new[] { 17f / 100f, 56f / 100f }, new[] { 39f / 100f, 89f / 100f }, 0.9f),
            new Blow("KcmAir3", new[] { 15f / 100f, 75f / 100f }, new[] { 30f / 100f, 90f / 100f }, 0.92f)
        };
    }
}
