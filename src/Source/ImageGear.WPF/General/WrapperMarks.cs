using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using ImageGear.Core;
using ImageGear.ART;

namespace Drawing.Rendering
{
    abstract partial class MarkOverlay<TMark, TResult> where TMark:ImGearARTMark
    {
        protected TMark Mark { get { return mark; } private set { mark = value; } }
        protected HitTesting.NamedCanvasFinder CanvasFinder { get { return canvasFinder; } private set { canvasFinder = value; } }
        protected Drawing2.ArtPlacement Placement { get { return placement; } private set { placement = value; } }

        private TMark mark;
        private HitTesting.NamedCanvasFinder canvasFinder;
        private Drawing2.ArtPlacement placement;

        protected virtual Shape CreatePrimaryShape() { return null; }
        protected virtual Shape CreateSecondaryShape() { return null; }
        protected virtual void OnBeforeRender(Canvas canvas) { }
        protected virtual void OnAfterRender(Canvas canvas) { }

        protected abstract TResult BuildElements(IList<UIElement> elements);
        public void AppendShapes(IList<UIElement> elements)
        {
            Shape primary = CreatePrimaryShape();
            if (primary !=null)
                elements.Add(primary);
            Shape secondary = CreateSecondaryShape();
            if (secondary != null)
                elements.Add(secondary);
            BuildElements(elements);
            this.CompleteElements(elements);
        }

        protected static void ApplyDashPattern(DoubleCollection dashes, ImGearARTPenStyle penStyle)
        {
            double[] pattern = Drawing.Geometry.ShapeHelpers.GetDashPattern(penStyle);
            if (pattern == null)
                dashes.Clear();
            else 
                for (Int32 index = 0; index < pattern.Length; index++)
                    dashes.Add(pattern[index]);
        }
    }
}
