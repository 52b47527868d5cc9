/*
 * Result types carrying a success flag and an optional StringBuilder message, as a class or a
 * struct and with or without typed data. Each exposes public fields and implements IResult
 * explicitly by reading those fields.
 */
using System.Text;
namespace FrameworkNs
{
    /// <summary>
    /// The default member lets every IResult&lt;T&gt; answer the untyped Data by returning its
    /// typed Data as object.
    /// </summary>
    public interface IResult<out TResult> : IResult { TResult Data { get; } object IResult.Data => Data; }
    public class Result : IResult<object>, IResult
    {
        public bool IsSucceed;
        public StringBuilder Message;
        public Result(bool isSucceed) { IsSucceed = isSucceed; }
        public Result(bool isSucceed, bool useMessage)
        {
            IsSucceed = isSucceed;
            // Message stays null unless requested, so callers must check it before appending.
            if (useMessage)
                Message = new StringBuilder();
        }
        bool IResult.IsSucceed => IsSucceed;
        /// <summary>
        /// Untyped results carry no data, so Data is always null.
        /// </summary>
        object IResult<object>.Data => null;
        StringBuilder IResult.Message => Message;
    }
    /// <summary>
    /// Struct form needs no heap object for itself; copies get their own IsSucceed but share the
    /// same Message builder.
    /// </summary>
    public struct ResultS : IResult<object>, IResult
    {
        public bool IsSucceed;
        public StringBuilder Message;
        bool IResult.IsSucceed => IsSucceed;
        object IResult<object>.Data => null;
        StringBuilder IResult.Message => Message;
    }
    public class Result<TResult> : IResult<TResult>, IResult
    {
        public bool IsSucceed;
        public TResult Data;
        public StringBuilder Message;
        bool IResult.IsSucceed => IsSucceed;
        TResult IResult<TResult>.Data => Data;
        StringBuilder IResult.Message => Message;
    }
    public struct ResultS<TResult> : IResult<TResult>, IResult
    {
        public bool IsSucceed;
        public TResult Data;
        public StringBuilder Message;
        bool IResult.IsSucceed => IsSucceed;
        TResult IResult<TResult>.Data => Data;
        StringBuilder IResult.Message => Message;
    }
}
