using ImageGear.Core;

namespace Drawing.Rendering
{
    /// <summary>
    /// A view of a page rectangle on a drawing surface, in an orientation.
    /// </summary>
    internal class ElementViewBase
    {
        public ElementViewBase(ElementContext node, ImGearRectangle pageRect, ImGearOrientationModes mode)
        {
            Context = node;
            PageRectangle = pageRect;
            Orientation = mode;
        }

        public ElementContext Context { get; private set; }
        public ImGearRectangle PageRectangle { get; private set; }
        public ImGearOrientationModes Orientation { get; private set; }
    }
}
