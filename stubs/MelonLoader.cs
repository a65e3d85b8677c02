// Stand-in for MelonLoader, the game's mod loader: a mod's base class, its log and the attribute that names a mod.
using System;

namespace MelonLoader
{
    public abstract class MelonMod
    {
        public virtual void OnApplicationStart()
        {
        }
    }

    public static class MelonLogger
    {
        public static void Msg(string txt)
        {
            Console.WriteLine(txt);
        }
    }

    [AttributeUsage(AttributeTargets.Assembly)]
    public class MelonInfoAttribute : Attribute
    {
        public Type SystemType;
        public string Name, Version, Author, DownloadLink;

        public MelonInfoAttribute(Type type, string name, string version, string author, string downloadLink = null)
        {
            SystemType = type;
            Name = name;
            Version = version;
            Author = author;
            DownloadLink = downloadLink;
        }
    }
}
