using System;
using System.IO;

namespace PMCode.Tests
{
    /// <summary>A fresh folder under the system temp folder, deleted when disposed.</summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pmcode-" + Guid.NewGuid().ToString("N"));

        public TempFolder() { Directory.CreateDirectory(Path); }

        public string File(string name, string text = null)
        {
            string f = System.IO.Path.Combine(Path, name);
            if (text != null) System.IO.File.WriteAllText(f, text);
            return f;
        }

        public void Dispose()
        {
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
