/*
 * Static conversion delegates: each closed pair of type arguments has its own Read and Write
 * fields, which stay null until assigned.
 */
namespace FrameworkNs.UtilitiesNs
{
    public static class Parse<TToParse, TParsedValue>
    {
        public static TryReadDel<TToParse, TParsedValue> Read;
        public static WriteDel<TToParse, TParsedValue> Write;
    }

    public delegate bool TryReadDel<TReadvalue, TParsedValue>(TReadvalue toParse, out TParsedValue parsedValue);
    public delegate TWriteValue WriteDel<TWriteValue, TValue>(TValue value);
}
