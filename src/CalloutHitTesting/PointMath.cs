using ImageGear.Core;

namespace CalloutHitTesting
{
    /// <summary>
    /// Wraps an integer offset as a point without scaling or conversion.
    /// </summary>
    internal static class PointMath
    {
        /// <summary>
        /// The point at the given offset.
        /// </summary>
        public static IImGearPoint ToPoint(int x, int y)
        {
            return new ImGearPoint(x, y);
        }
    }
}
