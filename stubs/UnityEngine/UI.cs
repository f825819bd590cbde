// Stand-in for Unity's UI and scene management namespaces: components that hold what the scripts
// set; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Scrollbar : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>Only this namespace's using appears in src/; nothing is called.</summary>
    public static class SceneManager
    {
    }
}
