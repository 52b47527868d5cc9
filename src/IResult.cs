/*
 * Result with success flag, untyped data and a message builder.
 */
using System.Text;

namespace FrameworkNs
{
    public interface IResult
    {
        bool IsSucceed { get; }
        object Data { get; }
        StringBuilder Message { get; }
    }
}
