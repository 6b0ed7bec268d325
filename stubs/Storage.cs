/*
 * Stand-in for XNA 3.1's storage (Microsoft.Xna.Framework.Storage), which MonoGame does not have: a small
 * replacement on the file system. A container is the folder <LocalApplicationData>/Duality/<name>;
 * TitleLocation is the folder of the game's executable, which holds Content/.
 */
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify),
                "Duality", titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        public StorageContainer(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public static string TitleLocation { get { return AppContext.BaseDirectory; } }

        public void Dispose() { }
    }
}
