/*
 * Holds one serialised piece of archive data. Its identity and kind are fixed at construction,
 * while its bytes start null and are set later.
 */
namespace FrameworkNs.ArchiveNs
{
    public class DataBlock
    {
        private byte[] dataBytes;
        private string archiveDataIdentity;
        private ArchiveDataType archiveDataType;

        public string ArchiveDataIdentity
        {
            get
            {
                return archiveDataIdentity;
            }
        }

        public byte[] DataBytes
        {
            get
            {
                return dataBytes;
            }
        }

        public ArchiveDataType ArchiveDataType
        {
            get
            {
                return archiveDataType;
            }
        }

        public DataBlock(string archiveDataIdentity, ArchiveDataType archiveDataType)
        {
            this.archiveDataIdentity = archiveDataIdentity;
            this.archiveDataType = archiveDataType;
        }

        /// <summary>
        /// Stores the array reference itself, so blocks copied through DataBlockGroup.CopyTo share
        /// arrays with their source.
        /// </summary>
        public void SetDatas(byte[] dataBytes)
        {
            this.dataBytes = dataBytes;
        }
    }
}
