/*
 * Plain data holder for a window's state, its left and top position, and its width and height,
 * each stored in a field behind a get/set property that keeps values exactly as given, with no
 * range checks.
 */
using System.Windows;

namespace BibleReader.Classes
{
    #pragma warning disable 1591

    public class WindowPlacement
    {
        WindowState windowState;
        /// <summary>
        /// An instance that was never set reports WindowState.Normal, the enum's zero value, and 0
        /// for every coordinate.
        /// </summary>
        public WindowState WindowState
        {
            get { return windowState; }
            set { windowState = value; }
        }

        float left;
        public float Left
        {
            get { return left; }
            set { left = value; }
        }

        float top;
        public float Top
        {
            get { return top; }
            set { top = value; }
        }

        float width;
        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        float height;
        public float Height
        {
            get { return height; }
            set { height = value; }
        }
    #pragma warning restore 1591
    }
}
