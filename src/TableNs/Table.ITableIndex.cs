/*
 * Declares a table index contract whose only member rebuilds the index.
 */
namespace FrameworkNs.TableNs
{
    public partial class Table<TItem>
    {
        public interface ITableIndex
        {
            void Rebuild();
        }
    }
}
