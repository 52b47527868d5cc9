/*
 * Holds static shortcuts to the framework's managers, all filled from a dependency-injection
 * container. InitServiceContainer must run first: it registers the framework assembly, lets the
 * caller add registrations, and builds the container. Init then resolves each manager from that
 * container and sets IsInited. Dispose nulls the managers and clears IsInited but keeps the
 * container, so Init can run again without rebuilding it. GetDependency walks the built container
 * and prints each service with the types of its dependency fields.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using FrameworkNs.IoC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Application = UnityEngine.Device.Application;
using Object = System.Object;

namespace FrameworkNs {
    public static class Framework {
        public static bool IsInited { get; private set; }
        public static IoC.IServiceContainer ServiceContainer { get; private set; }
        public static FrameworkNs.LocalizationNs.I18nManager I18nMgr { get; private set; }
        public static FrameworkNs.AssetNs.AssetManager AssetMgr { get; private set; }
        public static ModuleManager ModuleMgr { get; private set; }
        public static FrameworkNs.ArchiveNs.ArchiveManager ArchiveMgr { get; private set; }
        public static FrameworkNs.ConfigNs.ConfigManager ConfigMgr { get; private set; }
        public static FrameworkNs.ChannelNs.DistributeChannel DistributeChannel { get; private set; }
        public static FrameworkNs.EventNs.EventCenter Event { get; private set; }
        public static FrameworkNs.SettingNs.SettingManager SettingMgr { get; private set; }
        public static FrameworkNs.FileSystemNs.FileManager FileManager { get; private set; }
        
        public static void InitServiceContainer(Action<IoC.IServiceContainerBuilder> onBuildServiceContainer)
        {
            var builder = new IoC.ServiceContainerBuilder();
            // The framework's own assembly is registered before the callback runs, so the callback
            // gets a builder that already has that assembly registered; a null callback is
            // skipped.
            builder.RegisterAssembly(typeof(Framework).Assembly);
            
            onBuildServiceContainer?.Invoke(builder);
            ServiceContainer = builder.Builder();
        }

        public static void Init()
        {
            // ServiceContainer stays null until InitServiceContainer has run, and calling
            // GetService on it before then throws a NullReferenceException.
            I18nMgr = ServiceContainer.GetService<FrameworkNs.LocalizationNs.I18nManager>();
            AssetMgr = ServiceContainer.GetService<FrameworkNs.AssetNs.AssetManager>();
            ModuleMgr = ServiceContainer.GetService<ModuleManager>();
            ArchiveMgr = ServiceContainer.GetService<FrameworkNs.ArchiveNs.ArchiveManager>();
            ConfigMgr = ServiceContainer.GetService<FrameworkNs.ConfigNs.ConfigManager>();
            DistributeChannel = ServiceContainer.GetService<FrameworkNs.ChannelNs.DistributeChannel>();
            Event = ServiceContainer.GetService<FrameworkNs.EventNs.EventCenter>();
            SettingMgr = ServiceContainer.GetService<FrameworkNs.SettingNs.SettingManager>();
            FileManager = ServiceContainer.GetService<FrameworkNs.FileSystemNs.FileManager>();
            
            IsInited = true;
        }
        
        public static void Dispose()
        {
            I18nMgr = null;
            AssetMgr = null;
            ModuleMgr = null;
            ArchiveMgr = null;
            ConfigMgr = null;
            DistributeChannel = null;
            Event = null;
            SettingMgr = null;
            FileManager = null;
            
            IsInited = false;
        }
        
        public static string GetDependency()
        {
            // Only the concrete IoC.ServiceContainer exposes its services table; with no container
            // built, or with another implementation, the report is an empty string.
            if (ServiceContainer is not IoC.ServiceContainer container)
            {
                return string.Empty;
            }
            var builder = new StringBuilder();
            // Several type keys can point to the same ServiceConfig; the set makes each config
            // print once, under the first key reached.
            var nodes = new HashSet<IoC.ServiceConfig>();
            foreach (var item in container.services)
            {
                var type = item.Key;
                var node = item.Value;
                if (!nodes.Add(node))
                {
                    continue;
                }
                builder.AppendLine($"Service: {node.RawType.Name}");
                // A service with no dependency fields, whether the array is null or empty, prints
                // only its name line.
                if (node.DependencyProperty is not { Length: > 0 })
                {
                    continue;
                }
                builder.AppendLine($"\tDependency:{node.DependencyProperty.Length}");
                for (var i = 0; i < node.DependencyProperty.Length; i++)
                {
                    var property = node.DependencyProperty[i];
                    var aimNode = container.services[property.FieldType];
                    // A field whose type is itself the implementation prints one name; otherwise
                    // the line maps it to the class that fills it, for example an interface field
                    // printing "ILog => FileLog".
                    if (property.FieldType == aimNode.RawType)
                    {
                        builder.AppendLine($"\t\t{property.FieldType.Name}");
                    }
                    else
                    {
                        builder.AppendLine($"\t\t{property.FieldType.Name} => {aimNode.RawType.Name}");
                    }
                }
            }

            return builder.ToString();
        }
    }
}
