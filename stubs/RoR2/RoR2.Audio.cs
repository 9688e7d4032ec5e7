// Stand-in for RoR2's network sound index: a NetworkSoundEventDef's place in the catalog.
namespace RoR2.Audio
{
    public enum NetworkSoundEventIndex : int
    {
        Invalid = -1,
    }
}
