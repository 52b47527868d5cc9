/*
 * Reads archives as data block groups, optionally preloading the listed data types, then reads or
 * removes individual groups.
 */
using System;
using System.Collections.Generic;

namespace FrameworkNs.ArchiveNs
{
    public interface IArchiveDataReader
    {
        IEnumerable<DataBlockGroup> ReadAllDataBlockGroup(IList<Type> preloadArchiveDataTypes);
        void Read(DataBlockGroup dataBlockGroup);
        void Remove(DataBlockGroup dataBlockGroup);
    }
}
