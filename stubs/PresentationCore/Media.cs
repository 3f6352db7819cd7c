// Stand-in, for Mono (which has no WPF), of the WPF media types that the plug-in's logic classes hold in
// fields; not WPF. The tests and the example put it beside the plug-in so that those classes load.
using System;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A, R, G, B;
    }

    public static class Colors
    {
        public static Color Black { get { return new Color { A = 255 }; } }
        public static Color Blue { get { return new Color { A = 255, B = 255 }; } }
        public static Color DarkRed { get { return new Color { A = 255, R = 139 }; } }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource
    {
    }

    public class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
        }
    }
}
