// Stands in for Microsoft.Xna.Framework.Storage (XNA 3.1 StorageDevice/StorageContainer): a folder per title under
// BOWMAN_STORAGE_DIR (default LocalApplicationData/AvatarBowMan).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        internal StorageDevice() { }

        public bool IsConnected => true;

        public StorageContainer OpenContainer(string titleName) => new StorageContainer(titleName);
    }

    public sealed class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("BOWMAN_STORAGE_DIR")
                ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AvatarBowMan");
            Path = Directory.CreateDirectory(System.IO.Path.Combine(root, titleName)).FullName;
        }

        /// <summary>The title's folder; files are read and written under it with System.IO.</summary>
        public string Path { get; }

        public void Dispose() { }
    }
}
