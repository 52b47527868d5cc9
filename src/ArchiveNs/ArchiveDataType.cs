/*
 * Kinds of archive payload: unknown, raw bytes, text, JSON object or Unity texture.
 */
namespace FrameworkNs.ArchiveNs
{
    public enum ArchiveDataType
    {
        Unknown,
        Bytes,
        Text,
        JsonObject,
        Texture2D,
    }
}
