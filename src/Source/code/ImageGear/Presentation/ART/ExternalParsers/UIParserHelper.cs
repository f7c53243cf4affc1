using ImageGear2Art = ImageGear.ART;
using ImageGear.Core;
using HitTesting;
namespace Drawing.Rendering
{
    internal class EllipseArtBinding : MarkOverlay<ImageGear2Art.ImGearARTEllipse, object>
    {
        public EllipseArtBinding(ImageGear2Art.ImGearARTEllipse artObj, NamedCanvasFinder argument, ArtPlacement parser)
            : base(artObj, argument, parser)
        { }
    }
    internal class DefaultRenderHandler : PresentationDispatcher
    {
        public DefaultRenderHandler()
        { }
    }
}
