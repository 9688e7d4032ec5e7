using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

namespace MinatoMod.Modules
{
    // Voice lines and the mod's own sound events, from sound banks embedded in the mod.
    internal static class StormVoice
    {
        private static readonly HashSet<string> loadedBanks = new HashSet<string>();
        // The line each source is speaking, so a new line can wait for it or cut it off.
        private static readonly Dictionary<GameObject, uint> speaking = new Dictionary<GameObject, uint>();

        internal static void Init(string[] bankFiles)
        {
            var assembly = typeof(StormVoice).Assembly;
            foreach (string bankFile in bankFiles)
            {
                string resource = Array.Find(assembly.GetManifestResourceNames(), name => name.EndsWith(bankFile));
                if (resource == null)
                {
                    Log.Warning("sound bank " + bankFile + " is not in the mod; only the form's sound effects fall back to the game's, and its other sounds and the voice lines are silent");
                    continue;
                }

                byte[] bank;
                using (Stream stream = assembly.GetManifestResourceStream(resource))
                {
                    bank = new byte[stream.Length];
                    stream.Read(bank, 0, bank.Length);
                }

                // Wwise copies the bank out of the pinned array.
                GCHandle pinned = GCHandle.Alloc(bank, GCHandleType.Pinned);
                AKRESULT result = AkSoundEngine.LoadBankMemoryCopy(pinned.AddrOfPinnedObject(), (uint)bank.Length, out _);
                pinned.Free();

                if (result == AKRESULT.AK_Success) loadedBanks.Add(Path.GetFileNameWithoutExtension(bankFile));
                else Log.Error("sound bank " + bankFile + " failed to load: " + result);
            }
        }

        // One of the variants, with the given chance. A line already playing on the source is
        // cut off by an important line; any other line is dropped while it plays.
        internal static void Say(GameObject source, string[] variants, float chance, bool important)
        {
            if (!source || variants.Length == 0 || UnityEngine.Random.value > chance) return;

            bool busy = speaking.TryGetValue(source, out uint line) && AkSoundEngine.GetSourcePlayPosition(line, out _) == AKRESULT.AK_Success;
            if (busy && !important) return;
            if (busy) AkSoundEngine.StopPlayingID(line);

            speaking[source] = AkSoundEngine.PostEvent(variants[UnityEngine.Random.Range(0, variants.Length)], source);
        }

        internal static void Hush(GameObject source)
        {
            if (speaking.TryGetValue(source, out uint line)) AkSoundEngine.StopPlayingID(line);
            speaking.Remove(source);
        }

        // The mod's own event when its sfx bank loaded, else the game's.
        internal static string Sfx(string customEvent, string fallbackEvent)
        {
            return loadedBanks.Contains("Minato_Sfx") ? customEvent : fallbackEvent;
        }
    }
}
