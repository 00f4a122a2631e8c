// Stand-in for the Unity engine's UI (not the engine itself): what the game's scripts call.
namespace UnityEngine.UI;

public class Image : Component
{
    public Sprite sprite;
}

public class Text : Component
{
    public string text = "";
}
