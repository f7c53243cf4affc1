using ImageGear.Core;

namespace Drawing.Rendering
{
    /// <summary>
    /// A view of a page rectangle on a drawing surface, in an orientation.
    /// </summary>
    internal class ElementViewBase
    {
        private readonly ElementContext node;
        private readonly ImGearRectangle pageRect;
        private readonly ImGearOrientationModes mode;

        public ElementViewBase(ElementContext node, ImGearRectangle pageRect, ImGearOrientationModes mode)
        {
            this.node = node;
            this.pageRect = pageRect;
            this.mode = mode;
        }
    }
}
