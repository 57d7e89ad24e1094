// Stand-in for BepInEx: the plugin base class, its attributes and the log source that prints BepInEx-style lines.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour
    {
        private Logging.ManualLogSource logger;

        // Named after the plugin's BepInPlugin name, as BepInEx does.
        protected Logging.ManualLogSource Logger
        {
            get
            {
                if (logger == null)
                {
                    BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
                    logger = Logging.Logger.CreateLogSource(info != null ? info.Name : GetType().Name);
                }
                return logger;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string Name { get; }

        /// <summary>
        /// GUID and Version are ignored in this stub, while BepInEx's BepInPlugin keeps all three
        /// values.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version)
        {
            this.Name = Name;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        [Flags]
        public enum DependencyFlags
        {
            HardDependency = 1,
        }

        /// <summary>
        /// Both arguments are dropped in this stub, whereas BepInEx stores the dependency's GUID
        /// and flags.
        /// </summary>
        public BepInDependency(string DependencyGUID, DependencyFlags Flags = DependencyFlags.HardDependency)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInProcess : Attribute
    {
        public BepInProcess(string ProcessName)
        {
        }
    }
}

namespace BepInEx.Logging
{
    public enum LogLevel
    {
        Warning = 4,
        Info = 16,
    }

    public static class Logger
    {
        // Every line logged so far, as printed (the host reads it).
        public static readonly List<string> Lines = new List<string>();

        public static ManualLogSource CreateLogSource(string sourceName)
        {
            return new ManualLogSource(sourceName);
        }
    }

    public class ManualLogSource
    {
        public string SourceName { get; }

        public ManualLogSource(string sourceName)
        {
            SourceName = sourceName;
        }

        // BepInEx's console format: level left-aligned in 7, source right-aligned in 10.
        public void Log(LogLevel level, object data)
        {
            string line = string.Format("[{0,-7}:{1,10}] {2}", level, SourceName, data);
            Logger.Lines.Add(line);
            // The stub writes each line straight to standard output, where BepInEx hands log
            // events to its registered listeners instead.
            Console.Out.WriteLine(line);
        }

        public void LogWarning(object data) => Log(LogLevel.Warning, data);
        public void LogInfo(object data) => Log(LogLevel.Info, data);
    }
}
