// Stand-in for TextMesh Pro, not TextMesh Pro itself: a text component that holds its text.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
    }
}
