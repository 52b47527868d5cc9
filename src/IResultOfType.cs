/*
 * Result that also reports a type tag alongside its typed result.
 */
namespace FrameworkNs
{
    public interface IResult<out TType, TResult> : IResult<TResult>
    {
        TType Type { get; }
    }
}
