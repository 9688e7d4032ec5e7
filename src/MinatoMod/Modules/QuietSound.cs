using System.Collections.Generic;
using RoR2;
using UnityEngine;

namespace MinatoMod.Modules
{
    // Clones of RoR2.Util.PlaySound at a configurable volume. The recipe: put the sound on an
    // emitter child of the object it plays from, with its own AkGameObj component, then post
    // SetGameObjectOutputBusVolume on that emitter.
    public static class QuietSound
    {
        private static bool reportedSuccess;
        private static int reportedFailures;

        public static uint Play(string soundString, GameObject source, float volume, float attackSpeed = 1f)
        {
            // An empty sound name or a destroyed source plays nothing and returns 0 without
            // creating an emitter.
            if (string.IsNullOrEmpty(soundString) || !source) return 0;

            return Util.PlayAttackSpeedSound(soundString, Emitter(source, volume), attackSpeed);
        }

        public static void SetVolume(GameObject gameObject, float volume)
        {
            // The object needs its own AkGameObj so it is registered with Wwise before its bus
            // volume is set.
            if (!gameObject.GetComponent<AkGameObj>()) gameObject.AddComponent<AkGameObj>();

            // ulong.MaxValue as the listener id applies the volume toward every listener.
            AKRESULT result = AkSoundEngine.SetGameObjectOutputBusVolume(
                AkSoundEngine.GetAkGameObjectID(gameObject), ulong.MaxValue, volume);

            // Log what happened: the first success, and the first few failures.
            if (result == AKRESULT.AK_Success ? !reportedSuccess : reportedFailures < 5)
            {
                if (result == AKRESULT.AK_Success) reportedSuccess = true;
                else reportedFailures++;
                Log.Info($"[QuietSound] {gameObject.name} set to {volume:0.00} of the game's volume: {result}");
            }
        }

        // One child emitter per volume level (QuietSound<percent>), reused by later sounds
        // played from the same source at that level.
        private static GameObject Emitter(GameObject source, float volume)
        {
            // Rounding to whole percent makes 0.304 and 0.296 share "QuietSound30", which keeps
            // whichever volume created it first.
            string name = "QuietSound" + Mathf.RoundToInt(volume * 100f);
            Transform existing = source.transform.Find(name);
            // A reused emitter keeps the volume set when it was created; it is not set again.
            if (existing) return existing.gameObject;

            GameObject emitter = new GameObject(name);
            // Passing false keeps the local position at zero, so the emitter sits exactly on the
            // source.
            emitter.transform.SetParent(source.transform, false);
            SetVolume(emitter, volume);
            return emitter;
        }
    }

    // Plays its sound at the given volume when its effect begins.
    public class QuietEffectSound : MonoBehaviour
    {
        public string soundName;
        public float volume = 1f;
        // Effects stack: only the first of the same sound plays within this interval, and
        // the rest are dropped. Gated in unscaled time.
        public float minInterval = 0.1f;

        private void OnEnable()
        {
            if (string.IsNullOrEmpty(soundName)) return;

            // A timestamp later than the current time does not block the sound.
            if (lastPlayed.TryGetValue(soundName, out float last) &&
                Time.unscaledTime - last < minInterval && Time.unscaledTime >= last) return;
            // The time is recorded before the sound plays, so a later failure still counts as a
            // play.
            lastPlayed[soundName] = Time.unscaledTime;

            // Here the volume is set on the effect object itself, not on a child emitter.
            QuietSound.SetVolume(gameObject, volume);
            Util.PlaySound(soundName, gameObject);
        }

        /// <summary>
        /// Shared by every instance and keyed only by sound name, so different objects throttle
        /// each other. Entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, float> lastPlayed = new Dictionary<string, float>();
    }
}
