using ImageGear.Core;

namespace Drawing.Rendering
{
    /// <summary>
    /// A view of a page rectangle on a drawing surface, in an orientation.
    /// </summary>
    internal class ElementViewBase
    {
        private readonly ElementContext surface;
        private readonly ImGearRectangle pageRect;
        private readonly ImGearOrientationModes orientation;

        /// <summary>
        /// The three values are kept as given, with no checks.
        /// </summary>
        public ElementViewBase(ElementContext surface, ImGearRectangle pageRect, ImGearOrientationModes orientation)
        {
            this.surface = surface;
            this.pageRect = pageRect;
            this.orientation = orientation;
        }
    }
}
