// The UI files import FrameworkNs.Common for [ReadOnly], which is FrameworkNs.ReadOnlyAttribute: the namespace only has to exist.
namespace FrameworkNs.Common
{
}
