// Stand-in for Microsoft.Xna.Framework.Storage (the XNA 3.x storage model that the game uses), which no package serves.
// A container is a folder named after it under the user's local application data, or under NYN_STORAGE_ROOT when that is set.
using System;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected { get { return true; } }

        public StorageContainer OpenContainer(string titleName)
        {
            return new StorageContainer(titleName);
        }
    }

    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string titleName)
        {
            string root = Environment.GetEnvironmentVariable("NYN_STORAGE_ROOT");
            if (string.IsNullOrEmpty(root))
                root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);

            Path = System.IO.Path.Combine(root, titleName);
            System.IO.Directory.CreateDirectory(Path);
        }

        public string Path { get; private set; }
        public bool IsDisposed { get; private set; }

        public void Dispose() { IsDisposed = true; }
    }
}
