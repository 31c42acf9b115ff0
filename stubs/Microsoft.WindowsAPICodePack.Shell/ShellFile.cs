// Stand-in for the Windows API Code Pack's shell objects (Microsoft.WindowsAPICodePack.Shell), holding
// only what NorvaVan calls: ShellFile.FromFilePath(path).Properties.System.Media.Duration.Value. The
// shell's property system is not here, so the duration is read from the file itself: RIFF (WAV, AVI),
// ISO base media (MP4, M4A, MOV, 3GP), ASF (WMA, WMV), FLAC and MPEG audio (MP3). Like the shell's
// System.Media.Duration it is given in 100-nanosecond units, and has no value for a file whose
// format is none of these or whose header tells no length.
using System;
using System.IO;
using System.Text;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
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
        private const double UNITS_PER_SECOND = 10000000d;

        private static readonly byte[] AsfHeaderGuid = new Guid("75B22630-668E-11CF-A6D9-00AA0062CE6C").ToByteArray();
        private static readonly byte[] AsfFilePropertiesGuid = new Guid("8CABDCA1-A947-11CF-8EE4-00C00C205365").ToByteArray();

        public static ulong? Read(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                var reader = new BinaryReader(stream);
                byte[] head = reader.ReadBytes(16);
                if (head.Length < 12)
                {
                    return null;
                }
                string magic = Encoding.ASCII.GetString(head, 0, 4);
                string second = Encoding.ASCII.GetString(head, 4, 4);
                stream.Position = 0;

                if (magic == "RIFF")
                {
                    return ReadRiff(reader, Encoding.ASCII.GetString(head, 8, 4));
                }
                if (second == "ftyp" || second == "moov" || second == "mdat" || second == "wide" || second == "free")
                {
                    return ReadIsoBoxes(reader, 0, stream.Length);
                }
                if (head.Length == 16 && StartsWith(head, AsfHeaderGuid))
                {
                    return ReadAsf(reader);
                }
                if (magic == "fLaC")
                {
                    return ReadFlac(reader);
                }
                return ReadMpegAudio(reader);
            }
        }

        private static ulong? FromSeconds(double seconds)
        {
            if (double.IsNaN(seconds) || double.IsInfinity(seconds) || seconds <= 0)
            {
                return null;
            }
            return (ulong)(seconds * UNITS_PER_SECOND);
        }

        private static bool StartsWith(byte[] data, byte[] prefix)
        {
            for (int i = 0; i < prefix.Length; i++)
            {
                if (data[i] != prefix[i])
                {
                    return false;
                }
            }
            return true;
        }

        private static uint ReadUInt32BE(BinaryReader reader)
        {
            byte[] b = reader.ReadBytes(4);
            return ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
        }

        private static ulong ReadUInt64BE(BinaryReader reader)
        {
            return ((ulong)ReadUInt32BE(reader) << 32) | ReadUInt32BE(reader);
        }

        // WAV: the data chunk's size over the format's bytes per second. AVI: the main header's
        // frame count times its microseconds per frame.
        private static ulong? ReadRiff(BinaryReader reader, string form)
        {
            Stream stream = reader.BaseStream;
            stream.Position = 12;
            uint byteRate = 0;
            long dataSize = -1;
            while (stream.Position + 8 <= stream.Length)
            {
                string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                uint size = reader.ReadUInt32();
                long next = stream.Position + size + (size & 1);
                if (id == "LIST")
                {
                    // Only the header list is entered; the others hold the media data.
                    if (Encoding.ASCII.GetString(reader.ReadBytes(4)) == "hdrl")
                    {
                        continue;
                    }
                }
                else if (id == "avih" && form == "AVI ")
                {
                    uint microSecondsPerFrame = reader.ReadUInt32();
                    reader.ReadBytes(12);
                    uint totalFrames = reader.ReadUInt32();
                    return FromSeconds(microSecondsPerFrame / 1000000d * totalFrames);
                }
                else if (id == "fmt " && form == "WAVE")
                {
                    reader.ReadBytes(8);
                    byteRate = reader.ReadUInt32();
                }
                else if (id == "data" && form == "WAVE")
                {
                    dataSize = Math.Min(size, stream.Length - stream.Position);
                }
                if (byteRate > 0 && dataSize >= 0)
                {
                    return FromSeconds((double)dataSize / byteRate);
                }
                stream.Position = next;
            }
            return null;
        }

        // MP4 and QuickTime: the movie header (moov/mvhd) gives the length in its own time scale.
        private static ulong? ReadIsoBoxes(BinaryReader reader, long start, long end)
        {
            Stream stream = reader.BaseStream;
            long position = start;
            while (position + 8 <= end)
            {
                stream.Position = position;
                long size = ReadUInt32BE(reader);
                string type = Encoding.ASCII.GetString(reader.ReadBytes(4));
                long header = 8;
                if (size == 1)
                {
                    size = (long)ReadUInt64BE(reader);
                    header = 16;
                }
                else if (size == 0)
                {
                    size = end - position;
                }
                if (size < header)
                {
                    return null;
                }
                if (type == "moov")
                {
                    return ReadIsoBoxes(reader, position + header, Math.Min(end, position + size));
                }
                if (type == "mvhd")
                {
                    byte version = reader.ReadByte();
                    reader.ReadBytes(3);
                    uint timeScale;
                    ulong duration;
                    if (version == 1)
                    {
                        reader.ReadBytes(16);
                        timeScale = ReadUInt32BE(reader);
                        duration = ReadUInt64BE(reader);
                    }
                    else
                    {
                        reader.ReadBytes(8);
                        timeScale = ReadUInt32BE(reader);
                        duration = ReadUInt32BE(reader);
                    }
                    return timeScale == 0 ? null : FromSeconds((double)duration / timeScale);
                }
                position += size;
            }
            return null;
        }

        // WMA and WMV: the file properties object holds the play length in 100 ns units, which
        // include the preroll given in milliseconds.
        private static ulong? ReadAsf(BinaryReader reader)
        {
            Stream stream = reader.BaseStream;
            stream.Position = 30;
            while (stream.Position + 24 <= stream.Length)
            {
                long start = stream.Position;
                byte[] guid = reader.ReadBytes(16);
                ulong size = reader.ReadUInt64();
                if (StartsWith(guid, AsfFilePropertiesGuid))
                {
                    reader.ReadBytes(40);
                    ulong playDuration = reader.ReadUInt64();
                    reader.ReadUInt64();
                    ulong prerollUnits = reader.ReadUInt64() * 10000;
                    return playDuration > prerollUnits ? playDuration - prerollUnits : (ulong?)null;
                }
                if (size < 24)
                {
                    return null;
                }
                stream.Position = start + (long)size;
            }
            return null;
        }

        // FLAC: the stream info block gives the sample rate and the total number of samples.
        private static ulong? ReadFlac(BinaryReader reader)
        {
            reader.BaseStream.Position = 4;
            byte blockType = reader.ReadByte();
            reader.ReadBytes(3);
            if ((blockType & 0x7F) != 0)
            {
                return null;
            }
            reader.ReadBytes(10);
            ulong bits = ReadUInt64BE(reader);
            ulong sampleRate = bits >> 44;
            ulong totalSamples = bits & 0xFFFFFFFFFUL;
            return sampleRate == 0 ? null : FromSeconds((double)totalSamples / sampleRate);
        }

        private static readonly int[,] MpegBitRates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }, // MPEG 1, layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },    // MPEG 1, layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },     // MPEG 1, layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },    // MPEG 2 and 2.5, layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 }          // MPEG 2 and 2.5, layers II and III
        };

        private static readonly int[] MpegSampleRates = { 44100, 48000, 32000 };

        // MP3: past any ID3v2 tag, the first frame's header. A Xing or Info header in that frame
        // counts the frames (variable bit rate); otherwise the length follows from the bit rate.
        private static ulong? ReadMpegAudio(BinaryReader reader)
        {
            Stream stream = reader.BaseStream;
            long audioStart = 0;
            byte[] id3 = reader.ReadBytes(10);
            if (id3.Length == 10 && id3[0] == 'I' && id3[1] == 'D' && id3[2] == '3')
            {
                audioStart = 10 + ((id3[6] & 0x7F) << 21 | (id3[7] & 0x7F) << 14 | (id3[8] & 0x7F) << 7 | (id3[9] & 0x7F));
                if ((id3[5] & 0x10) != 0)
                {
                    audioStart += 10;
                }
            }
            long audioEnd = stream.Length;
            if (audioEnd >= 128)
            {
                stream.Position = audioEnd - 128;
                if (Encoding.ASCII.GetString(reader.ReadBytes(3)) == "TAG")
                {
                    audioEnd -= 128;
                }
            }

            stream.Position = audioStart;
            byte[] buffer = reader.ReadBytes(65536);
            // Zero padding may come before the first frame; anything else means no MPEG audio.
            int i = 0;
            while (i < buffer.Length && buffer[i] == 0)
            {
                i++;
            }
            if (i + 4 > buffer.Length || buffer[i] != 0xFF || (buffer[i + 1] & 0xE0) != 0xE0)
            {
                return null;
            }
            int version = (buffer[i + 1] >> 3) & 3;    // 0: MPEG 2.5, 2: MPEG 2, 3: MPEG 1
            int layer = 4 - ((buffer[i + 1] >> 1) & 3);  // 1, 2 or 3; 4 is reserved
            int bitRateIndex = buffer[i + 2] >> 4;
            int sampleRateIndex = (buffer[i + 2] >> 2) & 3;
            if (version == 1 || layer == 4 || bitRateIndex == 0 || bitRateIndex == 15 || sampleRateIndex == 3)
            {
                return null;
            }
            bool mpeg1 = version == 3;
            bool mono = (buffer[i + 3] >> 6) == 3;
            int sampleRate = MpegSampleRates[sampleRateIndex] >> (mpeg1 ? 0 : version == 2 ? 1 : 2);
            int table = mpeg1 ? layer - 1 : (layer == 1 ? 3 : 4);
            int bitRate = MpegBitRates[table, bitRateIndex] * 1000;
            int samplesPerFrame = layer == 1 ? 384 : (layer == 3 && !mpeg1 ? 576 : 1152);

            int tag = i + 4 + (mpeg1 ? (mono ? 17 : 32) : (mono ? 9 : 17));
            if (tag + 12 <= buffer.Length)
            {
                string name = Encoding.ASCII.GetString(buffer, tag, 4);
                bool hasFrames = (buffer[tag + 7] & 1) != 0;
                if ((name == "Xing" || name == "Info") && hasFrames)
                {
                    uint frames = (uint)(buffer[tag + 8] << 24 | buffer[tag + 9] << 16 | buffer[tag + 10] << 8 | buffer[tag + 11]);
                    return FromSeconds((double)frames * samplesPerFrame / sampleRate);
                }
            }
            return FromSeconds((audioEnd - audioStart - i) * 8d / bitRate);
        }
    }
}
