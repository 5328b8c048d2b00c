// Stand-in for GifImageLib's GifImage control (not served by any registry here).
// The program only places it in XAML and shows or hides it; this stand-in is a plain,
// empty WPF element that takes that visibility and draws nothing.
using System.Windows.Controls;

namespace GifImageLib
{
    public class GifImage : Image
    {
    }
}
