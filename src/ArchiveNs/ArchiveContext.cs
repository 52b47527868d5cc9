/*
 * Wraps one loaded Archive for an operation context. It exposes the archive's flags and typed
 * data, and throws when no archive was supplied. Coroutines started through it are registered with
 * the context as asynchronous operations.
 */
using System;
using System.Collections;

namespace FrameworkNs.ArchiveNs
{
    public class ArchiveContext : OperateContext
    {
        private Archive archive;

        public Archive Archive
        {
            get
            {
                return archive;
            }
        }

        public bool HasArchive
        {
            get
            {
                return archive != null;
            }
        }

        /// <summary>
        /// Throws a plain Exception when the context was built with a null archive, unlike
        /// HasArchive, which callers can test first.
        /// </summary>
        public bool IsNewArchive
        {
            get
            {
                if (archive == null)
                {
                    throw new Exception("没有读取存档");
                }
                return archive.IsNewArchive;
            }
        }

        public bool IsAutoSave
        {
            get
            {
                if (archive == null)
                {
                    throw new Exception("没有读取存档");
                }
                return archive.Info.IsAutoSave;
            }
        }

        public ArchiveContext(Archive archive)
        {
            this.archive = archive;
        }

        public T GetData<T>() where T : class, IArchiveData
        {
            if (archive == null)
            {
                throw new Exception("没有读取存档");
            }
            return archive.GetData<T>();
        }

        /// <summary>
        /// Starts the enumerator on the shared CoroutineManager and adds the returned operation to
        /// this context through AddAsyncOperate before handing it back.
        /// </summary>
        public CoroutineOperate StartCoroutine(IEnumerator enumerator)
        {
            CoroutineOperate operate = CoroutineManager.Instance.StartCoroutine(enumerator);
            AddAsyncOperate(operate);
            return operate;
        }
    }
}
