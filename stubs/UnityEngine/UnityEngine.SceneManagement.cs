// Stand-in for UnityEngine.SceneManagement: only the namespace is imported.
namespace UnityEngine.SceneManagement { public static partial class SceneManager { } }
