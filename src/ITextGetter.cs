/*
 * Narrows IGetter to string values without adding any members.
 */
namespace FrameworkNs
{
    public interface ITextGetter : IGetter<string>
    {
    }
}
