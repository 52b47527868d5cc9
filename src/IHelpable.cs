/*
 * Requires Help; AllowHelp defaults to true unless an implementer overrides it.
 */
namespace FrameworkNs
{
public interface IHelpable
{
    public bool AllowHelp { get => true; }
    
    void Help();
}
}
