// A stand-in for Unity's UI package, not the package: an image is a colour and nothing to draw.
namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Color color;
    }
}
