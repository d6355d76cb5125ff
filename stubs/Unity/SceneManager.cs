// Stand-in for Unity's Scene and SceneManager (UnityEngine.SceneManagement): a load destroys what was not kept.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement;

public struct Scene {
    internal Scene(string name) { this.name = name; }

    public string name { get; }
}

public static class SceneManager {
    static Scene active = new("Start");

    public static event UnityAction<Scene, Scene> activeSceneChanged;

    // Roots kept by DontDestroyOnLoad or marked DontSave survive; the rest is destroyed at once.
    public static void LoadScene(string sceneName) {
        Object.FlushDestroyed();
        foreach (var root in Transform.roots.ToArray()) {
            var go = root.gameObject;
            if (go && !go.keepOnLoad && (go.hideFlags & HideFlags.DontSave) == 0) Object.DestroyImmediate(go);
        }
        Scene old = active;
        active = new Scene(sceneName);
        activeSceneChanged?.Invoke(old, active);
    }
}
