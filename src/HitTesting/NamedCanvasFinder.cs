/*
 * Extends CalloutView with a Canvas given at construction, plus a scrollable view and scale
 * settings that are set afterwards through properties. GetCanvasFromChild looks only at the direct
 * children of the canvas it is given.
 */
using System.Windows;
using System.Windows.Controls;
using ImageGear.ART;
using ImageGear.Core;
using ImageGear.Display;
using Drawing;

namespace HitTesting
{
	#region NamedCanvasFinder
	class NamedCanvasFinder : CalloutView
	{
		private Canvas					_theCanvas;
		private readonly string			_namePrefix;
		private ImGearDisplayScaleSettings		_scaleSettings;
		private IImGearScrollableView	_scrollableDisplay;

		#region Constructors
		public NamedCanvasFinder( Canvas canvas, bool showHandles ) : base( showHandles )
		{
			_theCanvas = canvas;
		}
		#endregion

		#region public properties
		public Canvas Canvas
		{
			get { return _theCanvas; }
		}

		public IImGearScrollableView	 ScrollableView
		{
			get { return _scrollableDisplay; }
			set { _scrollableDisplay = value; }
		}

		public ImGearDisplayScaleSettings ScaleSettings
		{
			get { return _scaleSettings; }
			set { _scaleSettings = value; }
		}
		#endregion

		#region private helpers
		private Canvas GetCanvasFromChild( Canvas inParent )
		{
			Canvas				canvas = null;

			foreach( UIElement element in inParent.Children )
			{
				Canvas info = element as Canvas;

				if( info != null )
				{
					string name = info.Name;

					// A name has to be longer than the prefix, so a name that exactly equals the
					// prefix does not match.
					if( ( name != null ) && ( name.Length > this._namePrefix.Length ) )
					{
						if( name.Substring( 0, this._namePrefix.Length ) == this._namePrefix )
						{
							// The loop keeps going after a match, so the last matching child is
							// returned. If no child matches, the result is null.
							canvas = element as Canvas;
						}
					}
				}
			}

			return( canvas );
		}
		#endregion
	}
	#endregion
}
