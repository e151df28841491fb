using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace TORTEZA.Managers
{
    /// <summary>
    /// Loads a reader or writer DLL by its path and creates an object through the factory class
    /// it exports: the class of that name, derived from an abstract factory, is created with its
    /// parameterless constructor and its CreateInstance for the arguments' types is called.
    /// </summary>
    internal static class FactoryLoader
    {
        private static Logger.ExceptionLogger m_objLogFile = new Logger.ExceptionLogger("FactoryLoader");

        /// <summary>The created object, or null when the DLL, the factory or the creation fails.</summary>
        internal static object Create(string p_strDllPath, string p_strFactoryClassName, object[] p_objArgs)
        {
            try
            {
                if (!File.Exists(p_strDllPath))
                {
                    m_objLogFile.LogError("FactoryLoader", "Create", "No such DLL: " + p_strDllPath);
                    return null;
                }
                Type objFactoryType = Assembly.LoadFrom(p_strDllPath).GetTypes().FirstOrDefault(t =>
                    t.Name == p_strFactoryClassName && t.IsClass && t.BaseType != null && t.BaseType.IsAbstract);
                if (objFactoryType == null)
                {
                    m_objLogFile.LogError("FactoryLoader", "Create", "No factory " + p_strFactoryClassName + " in " + p_strDllPath);
                    return null;
                }
                MethodInfo objCreate = objFactoryType.GetMethod("CreateInstance", p_objArgs.Select(a => a.GetType()).ToArray());
                return objCreate.Invoke(Activator.CreateInstance(objFactoryType), p_objArgs);
            }
            catch (Exception ex)
            {
                m_objLogFile.LogError("FactoryLoader", "Create", ex);
                return null;
            }
        }
    }
}

namespace TORTEZA.ReaderManager
{
    /// <summary>
    /// Creates readers from the reader DLLs the data source names.
    /// </summary>
    public class ReaderManager
    {
        public object GetReader(string p_strDllPath, string p_strFactoryClassName, object[] p_objArgs)
        {
            return TORTEZA.Managers.FactoryLoader.Create(p_strDllPath, p_strFactoryClassName, p_objArgs);
        }
    }
}

namespace TORTEZA.WriterManager
{
    /// <summary>
    /// Creates writers from the writer DLLs the data source names.
    /// </summary>
    public class WriterManager
    {
        public object GetWriter(string p_strDllPath, string p_strFactoryClassName, object[] p_objArgs)
        {
            return TORTEZA.Managers.FactoryLoader.Create(p_strDllPath, p_strFactoryClassName, p_objArgs);
        }
    }
}
