/*
 * Class attribute that records a config path plus Preload and Minimize flags, both false unless
 * passed; the values are set once in the constructor and are read-only after that.
 */
#region

using System;

#endregion

namespace Code.Infrastructure.Generators
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ConfigAttribute : Attribute
    {
        public ConfigAttribute(string path, bool preload = false, bool minimize = false)
        {
            Path = path;
            Preload = preload;
            Minimize = minimize;
        }

        public string Path { get; }

        public bool Preload { get; }

        public bool Minimize { get; }
    }
}
