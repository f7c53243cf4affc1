/*
 * Adds a UI element and its display scale settings to a view built from a surface, a page
 * rectangle and an orientation. Both properties store and return values unchecked and stay null
 * until a caller sets them.
 */
using ImageGear.Core;
using System.Windows;
using System.Windows.Media;
using IGDisplay = ImageGear.Display;
namespace Drawing.Rendering
{
    internal class ScaledElementView : ElementViewBase
    {
        private UIElement m_UiElement;
        private IGDisplay.ImGearDisplayScaleSettings m_ScaleSetting;
        public ScaledElementView(ElementContext surface, ImGearRectangle pageRect, ImGearOrientationModes orientation)
            : base(surface, pageRect, orientation)
        { }
        public UIElement Element
        {
            get { return m_UiElement; }
            set { m_UiElement = value; }
        }
        public IGDisplay.ImGearDisplayScaleSettings ScaleSetting
        {
            get { return m_ScaleSetting; }
            set { m_ScaleSetting = value; }
        }
    }
}
