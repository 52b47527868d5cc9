/*
 * Joins the non-generic getter and setter into one accessor contract with no members of its own.
 */
namespace FrameworkNs
{
    public interface IPropertyAccessor : IGetter, ISetter
    {
    }
}
