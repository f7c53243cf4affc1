using Drawing;
using Drawing2;

namespace ImageGear.ART
{
    /// <summary>
    /// This class is used to abstract the parameters used for the mark presentation layer
    /// </summary>
    public class ImGearARTPresentationState
    {
        //*************************************************************************
        //Private member variables:

        private CalloutView resolution;
        /// <summary>
        /// Both fields are set only by the constructor. The private setters are never called, so a
        /// state object does not change after construction.
        /// </summary>
        private ArtPlacement imageZone;

        /// <summary>
        /// Only this assembly creates instances. Custom controllers receive them through Render and
        /// ProbeHitTest, each of which builds a new one per call.
        /// </summary>
        internal ImGearARTPresentationState(CalloutView resolution, ArtPlacement imageZone)
        {
            this.resolution = resolution;
            this.imageZone = imageZone;
        }

        //*************************************************************************
        //Properties

        /// <summary>
        /// returns the resolution of the device being used
        /// </summary>
        public CalloutView Resolution
        {
            get
            {
                return resolution;
            }
            private set
            {
                resolution = value;
            }
        }

        /// <summary>
        /// returns the image zone currently in use
        /// </summary>
        public ArtPlacement ImageZone
        {
            get
            {
                return imageZone;
            }
            private set
            {
                imageZone = value;
            }
        }
    }
}
