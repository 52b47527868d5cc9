/*
 * Tests whether the object matches a search string.
 */
namespace FrameworkNs
{
    public interface ISearchFilterable
    {
        bool IsMatch(string searchString);
    }
}
