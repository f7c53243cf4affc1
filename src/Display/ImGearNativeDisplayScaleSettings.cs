/*
 * Concrete display scale settings whose resolution, equal on both axes and measured in inches, is
 * created in the constructor.
 */
using ImageGear.Core;

namespace ImageGear.Display
{
    public class ImGearNativeDisplayScaleSettings : ImGearDisplayScaleSettings
    {
        private IImGearResolution m_imGearResolution;

        public ImGearNativeDisplayScaleSettings()
        {
            m_imGearResolution = new ImGearResolution(
                                      96, 1,
                                      96, 1,
                                      ImGearResolutionUnits.INCHES);
        }

        /// <summary>
        /// Getter only, so the reference built in the constructor is never replaced.
        /// </summary>
        public IImGearResolution Resolution
        {
            get { return m_imGearResolution; }
        }
    }
}
