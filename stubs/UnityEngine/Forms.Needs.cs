// Stand-in for UnityEngine.Animator's playback speed, which the form's hit stop pauses: the value is only kept.
namespace UnityEngine
{
    public sealed partial class Animator
    {
        public float speed { get; set; } = 1f;
    }
}
