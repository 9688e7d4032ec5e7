// Stand-in for the Wwise sound engine's Unity API: emitter ids, per-emitter output volumes, banks loaded from
// memory, events posted, stopped, and still playing for a while (the audio is missing, so each event is taken
// to last 1.5 s).
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class AkGameObj : MonoBehaviour { }

public enum AKRESULT : int { AK_Success = 1, AK_Fail = 2 }

public static partial class AkSoundEngine
{
    internal static readonly Dictionary<ulong, float> volumes = new Dictionary<ulong, float>();
    // Ids of objects that are gone, or never were, are invalid (ulong.MaxValue).
    public static ulong GetAkGameObjectID(GameObject gameObject) => gameObject ? (ulong)gameObject.GetInstanceID() : ulong.MaxValue;
    public static AKRESULT SetGameObjectOutputBusVolume(ulong in_emitterID, ulong in_listenerID, float in_fControlValue)
    {
        if (in_emitterID == ulong.MaxValue) return AKRESULT.AK_Fail;
        volumes[in_emitterID] = in_fControlValue;
        return AKRESULT.AK_Success;
    }

    static readonly Dictionary<uint, float> playingUntil = new Dictionary<uint, float>();
    static uint lastPlayingId, lastBankId;

    public static AKRESULT LoadBankMemoryCopy(IntPtr in_pInMemoryBankPtr, uint in_uInMemoryBankSize, out uint out_bankID)
    {
        out_bankID = ++lastBankId;
        return AKRESULT.AK_Success;
    }

    public static uint PostEvent(string in_pszEventName, GameObject in_gameObjectID)
    {
        Engine.Log($"sound: {in_pszEventName} ({RoR2.Util.Name(in_gameObjectID)})");
        playingUntil[++lastPlayingId] = Time.time + 1.5f;
        return lastPlayingId;
    }

    public static void StopPlayingID(uint in_playingID) => playingUntil.Remove(in_playingID);

    public static AKRESULT GetSourcePlayPosition(uint in_PlayingID, out int out_puPosition)
    {
        bool playing = playingUntil.TryGetValue(in_PlayingID, out float until) && Time.time < until;
        out_puPosition = playing ? (int)((Time.time - until + 1.5f) * 1000f) : 0;
        return playing ? AKRESULT.AK_Success : AKRESULT.AK_Fail;
    }
}
