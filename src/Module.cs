/*
 * Base class for singleton-style modules whose concrete class passes itself as TModule. The
 * explicit interface methods are the lifecycle entry points, and each wraps the matching protected
 * virtual hook in try/catch and logs any exception. On create, the module publishes the static
 * Instance and registers with SingletonManager before OnCreate runs. On dispose, OnDispose runs
 * first, then Instance is cleared and the module unregisters. The default load, start, stop and
 * unload hooks forward to those entries of readOnlySubModules that implement the matching
 * interface.
 */
using System;
using System.Collections.Generic;
using FrameworkNs.ConfigNs;
using UnityEngine;

namespace FrameworkNs
{
    public abstract class Module<TModule> : IModule, ISingleton, IInitializableModule, ILoadableModule, IStartableModule, IHoldSubModule where TModule : Module<TModule>
    {
        private static TModule instance;

        public static TModule Instance => instance;
        
        /// <summary>
        /// There is no initializer, so the default is null and the forwarding hooks return at once;
        /// subclasses override this to expose their sub-modules.
        /// </summary>
        protected virtual IReadOnlyList<ISubModule> readOnlySubModules { get; }

        protected virtual void OnCreate()
        {
        }

        protected virtual void OnLoad()
        {
            // Overrides of this hook and the other forwarding hooks skip the sub-modules unless
            // they call the base method.
            var list = this.readOnlySubModules;
            if (list is not { Count: > 0 })
            {
                return;
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is not ILoadableModule loadableModule)
                {
                    continue;
                }

                // Each sub-module call has its own try, so a sub-module that throws is logged and
                // the rest still run.
                try
                {
                    loadableModule.OnLoad();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnStart()
        {
            var list = this.readOnlySubModules;
            if (list is not { Count: > 0 })
            {
                return;
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is not IStartableModule startableModule)
                {
                    continue;
                }

                try
                {
                    startableModule.OnStart();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnStop()
        {
            var list = this.readOnlySubModules;
            if (list is not { Count: > 0 })
            {
                return;
            }

            // Stopping walks the list in the same forward order that was used to start it.
            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is not IStartableModule startableModule)
                {
                    continue;
                }

                try
                {
                    startableModule.OnStop();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnUnload()
        {
            var list = this.readOnlySubModules;
            if (list is not { Count: > 0 })
            {
                return;
            }

            for (var i = 0; i < list.Count; i++)
            {
                if (list[i] is not ILoadableModule loadableModule)
                {
                    continue;
                }

                try
                {
                    loadableModule.OnUnload();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        protected virtual void OnDispose()
        {
        }

        /// <summary>
        /// Reads through Framework.ConfigMgr, which is null until Framework.Init has run and again
        /// after Framework.Dispose.
        /// </summary>
        public TConfig GetConfig<TConfig>() where TConfig : IConfig
        {
            return Framework.ConfigMgr.GetConfig<TConfig>();
        }

        void IInitializableModule.OnCreate()
        {
            // Set before OnCreate so the hook can already use Instance. The cast sits outside the
            // try, so a class that passes a different TModule throws here.
            instance = (TModule)this;

            SingletonManager.Instance.Register(this);
            try
            {
                this.OnCreate();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void ILoadableModule.OnLoad()
        {
            try
            {
                this.OnLoad();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void IStartableModule.OnStart()
        {
            try
            {
                this.OnStart();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void IStartableModule.OnStop()
        {
            try
            {
                this.OnStop();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void ILoadableModule.OnUnload()
        {
            try
            {
                this.OnUnload();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        void IInitializableModule.OnDispose()
        {
            try
            {
                this.OnDispose();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }

            // Cleared only after OnDispose, so the hook can still reach Instance.
            instance = null;

            SingletonManager.Instance.Unregister(this);
        }

        /// <summary>
        /// Exposes the same possibly-null list that the forwarding hooks use.
        /// </summary>
        IReadOnlyList<ISubModule> IHoldSubModule.SubModules => this.readOnlySubModules;
    }
}
