namespace UnityEngine.SceneManagement { public static partial class SceneManager { } }
