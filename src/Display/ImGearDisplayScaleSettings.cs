/*
 * Empty abstract base whose protected constructor permits construction only through subclasses.
 */
namespace ImageGear.Display
{
    public abstract class ImGearDisplayScaleSettings
    {

        protected ImGearDisplayScaleSettings() { }
    }
}
