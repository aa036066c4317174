// Stand-in for the game engine's UI module (UnityEngine.UI) and scene manager
// (UnityEngine.SceneManagement), with the members that the scripts in src/ call.
namespace UnityEngine.UI {

    public class Text : Component {
        public string text;
    }

    // A click runs what the scene wired to onClick.
    public class Button : Component {
        public System.Action onClick;
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public int buildIndex;
    }

    // The scene at a build index loads at the end of the frame (Engine.scenes holds them in build order).
    public static class SceneManager {
        internal static int active, pending = -1;

        public static void LoadScene( int sceneBuildIndex ) {
            pending = sceneBuildIndex;
        }

        public static Scene GetActiveScene() {
            return new Scene { buildIndex = active };
        }
    }
}
