// Stand-in for the Windows API Code Pack's shell objects (Microsoft.WindowsAPICodePack.Shell), holding
// only what NorvaVan calls: ShellFile.FromFilePath(path).Properties.System.Media.Duration.Value and
// Dispose. The shell's property system is not here, so the duration is read from the file itself through
// TagLibSharp. Like the shell's System.Media.Duration it is given in 100-nanosecond units, and has no
// value for a file whose format TagLibSharp doesn't know or whose header tells no length.
using System;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile : IDisposable
    {
        private ShellFile(string path)
        {
            Path = path;
            Properties = new ShellProperties(this);
        }

        public string Path { get; private set; }

        public ShellProperties Properties { get; private set; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("No file at the given path.", path);
            }
            return new ShellFile(path);
        }

        /// <summary>
        /// The shell's object is released here; this stand-in holds nothing open between reads.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Microsoft.WindowsAPICodePack.Shell.PropertySystem
{
    public class ShellProperty<T>
    {
        private readonly Func<T> m_read;

        internal ShellProperty(Func<T> read)
        {
            m_read = read;
        }

        /// <summary>
        /// Read from the file on each access.
        /// </summary>
        public T Value
        {
            get { return m_read(); }
        }
    }

    public class ShellProperties
    {
        internal ShellProperties(ShellFile file)
        {
            System = new PropertySystem(file);
        }

        public PropertySystem System { get; private set; }

        public class PropertySystem
        {
            internal PropertySystem(ShellFile file)
            {
                Media = new PropertySystemMedia(file);
            }

            public PropertySystemMedia Media { get; private set; }
        }
    }

    public class PropertySystemMedia
    {
        internal PropertySystemMedia(ShellFile file)
        {
            Duration = new ShellProperty<ulong?>(() => MediaDuration.Read(file.Path));
        }

        public ShellProperty<ulong?> Duration { get; private set; }
    }

    /// <summary>
    /// Reads a media file's play length from its headers, in 100-nanosecond units.
    /// </summary>
    internal static class MediaDuration
    {
        public static ulong? Read(string path)
        {
            try
            {
                using (var file = TagLib.File.Create(path))
                {
                    long ticks = (file.Properties == null) ? 0 : file.Properties.Duration.Ticks;
                    return (ticks > 0) ? (ulong?)ticks : null;
                }
            }
            catch (TagLib.UnsupportedFormatException)
            {
                return null;
            }
            catch (TagLib.CorruptFileException)
            {
                return null;
            }
        }
    }
}
