// Stand-in for TextMesh Pro: only the text that the game's scripts set.
namespace TMPro
{
    /// <summary>
    /// Concrete here, unlike TextMesh Pro's abstract TMP_Text.
    /// </summary>
    public class TMP_Text : UnityEngine.Component
    {
        public string text;
    }
}
