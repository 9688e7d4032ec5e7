// Stand-in for the Wwise sound engine's Unity API: emitter ids and per-emitter output volumes.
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
}
