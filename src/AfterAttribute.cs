/*
 * Declares two attributes usable on any target and repeatable: AfterAttribute stores the types
 * passed to it, and AfterAllAttribute stores nothing.
 */
namespace FrameworkNs
{
    
[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
public class AfterAllAttribute : System.Attribute
{
}

[System.AttributeUsage(System.AttributeTargets.All, AllowMultiple = true)]
public class AfterAttribute : System.Attribute
{
    
    public System.Type[] Types
    {
        get;
    }
    
    public AfterAttribute(params System.Type[] types)
    {
        this.Types = types;
    }
}

}
