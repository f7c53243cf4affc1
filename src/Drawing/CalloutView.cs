namespace Drawing
{
    /// <summary>
    /// The view a mark is drawn in and hit-tested against.
    /// </summary>
    public class CalloutView
    {
        private readonly bool showHandles;

        /// <summary>
        /// Set once here; ShowsHandles reports this value for the life of the view.
        /// </summary>
        public CalloutView(bool showHandles)
        {
            this.showHandles = showHandles;
        }

        /// <summary>
        /// Whether the view shows the selection handles of its marks.
        /// </summary>
        public bool ShowsHandles()
        {
            return showHandles;
        }
    }
}
