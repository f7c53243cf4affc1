namespace ImageGear.Display
{
	/// <summary>
	/// Provides scale settings for using WPF to scale a display control.
	/// </summary>
	public class ImGearWpfDisplayScaleSettings : ImGearDisplayScaleSettings
	{
		/// <summary>
		/// Defaults to false; this class only stores the flag and never acts on it.
		/// </summary>
		bool _updateLayoutOnly = false;

		/// <summary>
		/// Set this to true when using WPF scaling to scale the content in the WPF control.
		/// </summary>
		public bool UpdateLayoutOnly
		{
			get { return _updateLayoutOnly; }
			set { _updateLayoutOnly = value; }
		}
	}
}
