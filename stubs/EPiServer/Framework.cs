// Stand-in for EPiServer CMS: initialization modules and the engine that runs them.
using System;
using System.Collections.Generic;
using System.Linq;
using EPiServer.Framework;
using EPiServer.Framework.Initialization;

namespace EPiServer.Framework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class InitializableModuleAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(Type dependency) { Dependency = dependency; }
        public Type Dependency { get; }
    }

    public interface IInitializableModule
    {
        void Initialize(InitializationEngine context);
        void Uninitialize(InitializationEngine context);
    }
}

namespace EPiServer.Framework.Initialization
{
    public class InitializationEngine
    {
        // Runs every module of the loaded assemblies that use this one, each after the modules
        // it depends on, shallower dependency chains first.
        public void Initialize()
        {
            var self = typeof(InitializationEngine).Assembly;
            var modules = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a == self || a.GetReferencedAssemblies().Any(r => r.FullName == self.FullName))
                .SelectMany(a => a.GetTypes())
                .Where(t => !t.IsAbstract && typeof(IInitializableModule).IsAssignableFrom(t)
                    && (t.IsDefined(typeof(InitializableModuleAttribute), true) || t.IsDefined(typeof(ModuleDependencyAttribute), true)));
            // Modules are ordered by dependency depth alone, and Uninitialize is never called
            // here, while EPiServer also uninitializes modules when the application shuts down.
            foreach (var type in modules.OrderBy(Depth))
                ((IInitializableModule)Activator.CreateInstance(type)).Initialize(this);
        }

        private static int Depth(Type type) =>
            type.GetCustomAttributes(typeof(ModuleDependencyAttribute), true)
                .Select(a => 1 + Depth(((ModuleDependencyAttribute)a).Dependency)).DefaultIfEmpty(0).Max();
    }
}

namespace EPiServer.Web
{
    [InitializableModule]
    public class InitializationModule : IInitializableModule
    {
        public void Initialize(InitializationEngine context) { }
        public void Uninitialize(InitializationEngine context) { }
    }
}

namespace EPiServer.Packaging
{
    [ModuleDependency(typeof(Web.InitializationModule))]
    public class PackagingInitialization : IInitializableModule
    {
        public void Initialize(InitializationEngine context) { }
        public void Uninitialize(InitializationEngine context) { }
    }

    // What a package does on install, update and uninstall is left to its initializer.
    [InitializableModule]
    public abstract class PackageInitializer : IInitializableModule
    {
        public virtual void Initialize(InitializationEngine context) { }
        public void Uninitialize(InitializationEngine context) { }
        public abstract void AfterInstall();
        public abstract void AfterUpdate();
        public abstract void BeforeUninstall();
    }
}
