/*
 * Declares a repeatable attribute for any target that stores the types passed to its constructor.
 */
namespace FrameworkNs
{

[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
public class BeforeAttribute : System.Attribute
{
    
    public System.Type[] Types
    {
        get;
    }
    
    public BeforeAttribute(params System.Type[] types)
    {
        this.Types = types;
    }
}

}
