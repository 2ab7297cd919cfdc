using System.Windows.Controls;
using System.Windows.Shapes;

namespace SConsole.Struct
{
    /// <summary>
    /// The controls a wall layout is drawn into: the grid kept above the canvas, the canvas that
    /// holds the client rectangles, and the rectangle standing for the wall itself.
    /// </summary>
    public struct WallDisplayView
    {
        public Grid GridWallDisplay;
        public Canvas CanvasWallDisplay;
        public Rectangle VideowallRectDefault;

        public WallDisplayView(Grid GridDisplay, Canvas CanvasDisplay, Rectangle RectDefault)
        {
            this.GridWallDisplay = GridDisplay;
            this.CanvasWallDisplay = CanvasDisplay;
            this.VideowallRectDefault = RectDefault;
        }
    }
}
