/*
 * Whether timing uses scaled time or unscaled time.
 */
namespace FrameworkNs
{
    public enum TimeMode
    {
        ScaleTime,
        UnscaleTime,
    }
}
