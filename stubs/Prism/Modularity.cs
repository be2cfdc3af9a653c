// Stand-in for Prism 6 (Prism.Modularity): the list of modules the bootstrapper initializes.
using System;
using System.Collections.Generic;

namespace Prism.Modularity
{
    public interface IModule
    {
        void Initialize();
    }

    public enum InitializationMode
    {
        WhenAvailable,
        OnDemand,
    }

    public class ModuleInfo
    {
        public string ModuleName { get; set; }

        /// <summary>The module class's assembly-qualified name.</summary>
        public string ModuleType { get; set; }

        public InitializationMode InitializationMode { get; set; }
    }

    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }

        void AddModule(ModuleInfo moduleInfo);
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules => modules;

        public void AddModule(ModuleInfo moduleInfo)
        {
            modules.Add(moduleInfo);
        }

        public void AddModule(Type moduleType)
        {
            AddModule(new ModuleInfo
            {
                ModuleName = moduleType.Name,
                ModuleType = moduleType.AssemblyQualifiedName,
                InitializationMode = InitializationMode.WhenAvailable,
            });
        }
    }
}
