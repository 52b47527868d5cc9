/*
 * Archive data carrying a Unity Texture2D and an emptiness flag.
 */
using UnityEngine;

namespace FrameworkNs.ArchiveNs
{
    public class TextureArchiveData : ITextureArchiveData
    {
        public bool IsEmpty { get; set; }
        public Texture2D Texture2D { get; set; }
    }
}
