// Stand-in for the Xam.Plugins.Forms.ImageCircle package: an Image with a border, drawn round by the
// platform's renderer.
using Xamarin.Forms;

namespace ImageCircle.Forms.Plugin.Abstractions
{
    public class CircleImage : Image
    {
        public Color BorderColor { get; set; }

        public int BorderThickness { get; set; }
    }
}
