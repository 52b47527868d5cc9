/*
 * Base archive data holding a version number, an emptiness flag and text.
 */
namespace FrameworkNs.ArchiveNs
{
    public class ArchiveData : IJsonObjectArchiveData
    {
        public ulong Version;
        public bool IsEmpty { get; set; }
        public string Text { get; set; }
    }
}
