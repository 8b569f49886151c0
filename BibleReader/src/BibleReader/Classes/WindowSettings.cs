/*
 * Groups a window's placement with a splitter position; the placement getter creates an empty
 * WindowPlacement on first read, so reading it never returns null, even right after null is
 * assigned.
 */
using System.Windows;

namespace BibleReader.Classes
{
    #pragma warning disable 1591

    public class WindowSettings
    {
        WindowPlacement windowPlacement;
        public WindowPlacement WindowPlacement
        {
            get
            {
                return windowPlacement ?? (windowPlacement = new WindowPlacement());
            }

            set
            {
                windowPlacement = value;
            }
        }

        float splitterPos;
        public float SplitterPos
        {
            get { return splitterPos; }
            set { splitterPos = value; }
        }
    #pragma warning restore 1591
    }
}
