namespace ImageGear.Display
{
	public class ImGearRenderSettings
	{
		ImGearDisplayScaleSettings _imageScaleSettings = new ImGearNativeDisplayScaleSettings();

		/// <summary>
		/// Gets/sets settings that will be used when rendering an image.
		/// </summary>
		public ImGearDisplayScaleSettings ImageScaleSettings
		{
			get { return _imageScaleSettings; }
			set { _imageScaleSettings = value; }
		}

		/// <summary>
		/// Annotations default to WPF scaling while the image defaults to native scaling; both
		/// setters store any value, null included, unchecked.
		/// </summary>
		ImGearDisplayScaleSettings _annotationScaleSettings = new ImGearWpfDisplayScaleSettings();

		/// <summary>
		/// Gets/sets settings that will be used when rendering annotations.
		/// </summary>
		public ImGearDisplayScaleSettings AnnotationScaleSettings
		{
			get { return _annotationScaleSettings; }
			set { _annotationScaleSettings = value; }
		}

		bool _shouldDrawImage = true;

		/// <summary>
		/// True/false whether to draw the image.
		/// </summary>
		public bool DrawImage
		{
			get { return _shouldDrawImage; }
			set { _shouldDrawImage = value; }
		}

		bool _shouldDrawAnnotations = true;

		/// <summary>
		/// True/false whether to draw the annotations.
		/// </summary>
		public bool DrawAnnotations
		{
			get { return _shouldDrawAnnotations; }
			set { _shouldDrawAnnotations = value; }
		}

		internal double Zoom
		{
			get { return _zoom; }
			set { _zoom = value; }
		}
		private double _zoom = 5.0;

		/// <summary>
		/// No setter in this class changes this flag; callers that alter settings must set it
		/// themselves.
		/// </summary>
		internal bool IsDirty
		{
			get { return _isDirty; }
			set { _isDirty = value; }
		}
		private bool _isDirty;
	}
}
