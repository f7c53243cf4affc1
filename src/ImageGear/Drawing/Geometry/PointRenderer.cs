using ImageGear.ART;

namespace Drawing.Geometry
{
    internal class PointRenderer :
        Drawing.Rendering.MarkOverlay<ImGearARTPoint, object>
    {
        public PointRenderer(ImGearARTPoint mark, HitTesting.NamedCanvasFinder canvasFinder, Drawing2.ArtPlacement placement)
            : base(mark, canvasFinder, placement)
        {
        }
    }
}
