/*
 * Async operation that completes when an archive is handed to SetArchive, then yields that archive
 * as its enumerator Current, both typed and untyped.
 */
using System.Collections;
using System.Collections.Generic;

namespace FrameworkNs.ArchiveNs
{
    public class ArchiveAsyncOperate : AsyncOperate, IEnumerator<Archive>
    {
        private Archive archive;

        protected override object Current => archive;

        public void SetArchive(Archive archive)
        {
            this.archive = archive;
            this.isDone = true;
        }

        public void Dispose()
        {
            archive = null;
        }

        Archive IEnumerator<Archive>.Current => archive;
    }
}
