/*
 * Base for a submodule that belongs to an owner module. The owner is stored through SetOwner, and
 * the load, start, stop and unload calls arrive through explicit interface members that forward to
 * overridable hooks.
 */
using FrameworkNs.ConfigNs;
using UnityEngine;

namespace FrameworkNs
{
    public class SubModule<TOwnerModule> : ISubModule, ILoadableModule, IStartableModule,
        IHoldableOwner<TOwnerModule>, ISetOwner<TOwnerModule> where TOwnerModule : class, IModule
    {
        /// <summary>
        /// A SubModuleCollection with an owner calls SetOwner when the submodule is added to it.
        /// </summary>
        public TOwnerModule Owner { get; private set; }

        public void SetOwner(TOwnerModule owner)
        {
            Owner = owner;
        }

        /// <summary>
        /// Each lifecycle entry catches and logs any exception from its hook, so the exception does
        /// not propagate to the caller and the caller can continue with other modules.
        /// </summary>
        void ILoadableModule.OnLoad()
        {
            try
            {
                OnLoad();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        void IStartableModule.OnStart()
        {
            try
            {
                OnStart();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        void IStartableModule.OnStop()
        {
            try
            {
                OnStop();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        void ILoadableModule.OnUnload()
        {
            try
            {
                OnUnload();
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
            }
        }

        protected virtual void OnLoad()
        {
        }

        protected virtual void OnUnload()
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>
        /// Reads from the shared config store through Framework.ConfigMgr, not through the owner.
        /// </summary>
        public TConfig GetConfig<TConfig>() where TConfig : IConfig
        {
            return Framework.ConfigMgr.GetConfig<TConfig>();
        }
    }
}
