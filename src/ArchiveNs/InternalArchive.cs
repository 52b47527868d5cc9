/*
 * Archive backed by an InternalArchiveInfo, passing data lookups and clearing through to the
 * info's data block group.
 */
namespace FrameworkNs.ArchiveNs
{
    internal class InternalArchive : Archive
    {
        internal InternalArchiveInfo ArchiveInfo;
        public override IArchiveInfo Info => ArchiveInfo;
        public override DataBlockGroup DataBlockGroup => ArchiveInfo.DataBlockGroup;

        public InternalArchive(InternalArchiveInfo archiveInfo)
        {
            ArchiveInfo = archiveInfo;
        }

        public override T GetData<T>()
        {
            return ArchiveInfo.DataBlockGroup.GetData<T>();
        }

        public override void ClearData()
        {
            ArchiveInfo.ClearDetailDatas();
        }

        /// <summary>
        /// Writes the current data into blocks and returns that same group instance, not a copy.
        /// </summary>
        public DataBlockGroup SaveToDataBlockGroup()
        {
            var result = ArchiveInfo.DataBlockGroup;
            result.SaveDataToBlock();
            return result;
        }
    }
}
