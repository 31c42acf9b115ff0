/*
 * Decompresses a bit-packed stream of blocks that hold either raw bytes or Huffman-coded literals
 * and back-references. Inflater.Inflate wraps the input in an InflateReader and copies its output
 * to another stream in 4096-byte pieces. InflateReader reads each block header through one shared
 * BitReader and picks trees, either the ready-made ones from f.ah or ones built from lengths read
 * in the stream. It then decodes symbols, and it mirrors every emitted byte into an OutputWindow
 * ring buffer so that later back-references can find it. A pending copy length and distance
 * survive between Read calls, so callers may ask for output in any chunk size.
 */
using System;
using System.IO;

/// <summary>
/// Growable list of ints that starts with room for 16 and doubles its array whenever it is full.
/// </summary>
internal class IntList {
    private int[] items;
    private int count;

    public int Count {
        get { return count; }
    }

    public int this[int index] {
        get { return items[index]; }
    }

    public IntList() {
        items = new int[16];
    }

    /// <summary>
    /// Returns the index the value was stored at. For example, the 17th Add copies 16 items into a
    /// 32-slot array and returns 16.
    /// </summary>
    public int Add(int value) {
        if (count == items.Length) {
            int[] grown = new int[count * 2];
            Array.Copy(items, 0, grown, 0, count);
            items = grown;
        }
        items[count] = value;
        return count++;
    }

    public int[] ToArray() {
        int[] result = new int[count];
        Array.Copy(items, 0, result, 0, count);
        return result;
    }
}

/// <summary>
/// Node of a binary decoding tree. DecodeSymbol follows Right on a 1 bit and Left on a 0 bit until
/// it reaches a node with IsLeaf set.
/// </summary>
internal sealed class HuffmanNode {
    internal bool IsLeaf;
    internal ushort Symbol;
    internal HuffmanNode Left;
    internal HuffmanNode Right;

    public HuffmanNode() {
    }
}

internal sealed class HuffmanTables {
    internal HuffmanNode LiteralTree;
    internal HuffmanNode DistanceTree;

    public HuffmanTables() {
    }
}

internal sealed class Inflater {
    /// <summary>
    /// Reads until InflateReader.Read returns 0, which happens after the last block ends or when
    /// the input runs short during a stored block.
    /// </summary>
    public static void Inflate(Stream input, Stream output) {
        byte[] buffer = new byte[4096];
        InflateReader reader = new InflateReader(input);
        int read;
        while ((read = reader.Read(buffer, 0, buffer.Length)) > 0) {
            output.Write(buffer, 0, read);
        }
    }

    public Inflater() {
    }

    /// <summary>
    /// Stateful decoder. blockType is -1 between blocks, and copyLength/copyDistance hold a
    /// back-reference that did not fit in the caller's buffer.
    /// </summary>
    public sealed class InflateReader {
        private const int StoredBlock = 4;
        private const int DynamicBlock = 5;
        private const int FixedBlock = 6;
        private const int StoredLengthMask = 0x6EB7;
        private const int EndOfBlock = 256;
        private const int MaxLengthSymbol = 285;

        private BitReader bitReader;
        private HuffmanTables tables;
        private bool lastBlock;
        private int storedRemaining;
        private long blockStart;
        private long blockEnd;
        private bool finished;
        private int copyLength;
        private bool blockDone;
        /// <summary>
        /// Holds recent output so that back-references can reach up to Capacity bytes back.
        /// ReadBlock rejects any distance beyond that.
        /// </summary>
        private OutputWindow window = new OutputWindow(32769);
        private int blockType = -1;
        private int copyDistance = -1;

        public InflateReader(Stream input) {
            bitReader = new BitReader(input);
        }

        /// <summary>
        /// Fills up to count bytes across block boundaries. A ReadBlock result of 0 means the
        /// current block is exhausted, so the header of the next block is read.
        /// </summary>
        public int Read(byte[] buffer, int offset, int count) {
            if (count == 0 || finished) {
                return 0;
            }
            int total = 0;
            while (total < count) {
                // ReadBlockHeader returns false only after a block flagged as last has been
                // consumed, and that sets finished for all later calls.
                while (blockType < 0 && !finished) {
                    finished = !ReadBlockHeader();
                }
                if (finished) {
                    break;
                }
                int read = ReadBlock(buffer, offset + total, count - total);
                if (read > 0) {
                    total += read;
                } else {
                    blockType = -1;
                }
            }
            return total;
        }

        /// <summary>
        /// Reads a 1-bit last-block flag and a 3-bit type, least significant bit first, then
        /// prepares the state the matching ReadBlock branch needs.
        /// </summary>
        private bool ReadBlockHeader() {
            if (lastBlock) {
                return false;
            }
            blockStart = bitReader.Position;
            lastBlock = bitReader.ReadBits(1) > 0;
            blockType = bitReader.ReadBits(3);
            if (blockType == StoredBlock) {
                // AlignToByte leaves fewer than 8 bits unused, and the 16-bit length read then
                // empties the bit buffer. FillFromStream can therefore read the raw bytes straight
                // from the stream.
                bitReader.AlignToByte();
                int length = bitReader.ReadBits(16) ^ StoredLengthMask;
                storedRemaining = length;
                tables = null;
                blockDone = false;
            } else if (blockType == FixedBlock) {
                storedRemaining = 0;
                tables = f.ah;
                blockDone = false;
            } else if (blockType == DynamicBlock) {
                CodeEntry[] literals;
                CodeEntry[] distances;
                ReadDynamicTables(bitReader, out literals, out distances);
                storedRemaining = 0;
                tables = f.ar(literals, distances);
                blockDone = false;
            }
            blockEnd = bitReader.Position;
            return true;
        }

        /// <summary>
        /// Returns the number of bytes written into buffer. For a stored block it copies raw bytes.
        /// For a coded block it first finishes any pending match, then decodes symbols until count
        /// is met or symbol 256 ends the block.
        /// </summary>
        private int ReadBlock(byte[] buffer, int offset, int count) {
            int start = offset;
            if (blockType == StoredBlock) {
                if (storedRemaining > 0) {
                    int chunk = Math.Min(count, storedRemaining);
                    chunk = bitReader.FillFromStream(buffer, offset, chunk);
                    window.Write(buffer, offset, chunk);
                    offset += chunk;
                    storedRemaining -= chunk;
                    count -= chunk;
                }
            } else if (!blockDone) {
                // Finishes a back-reference that the previous call cut short when its buffer
                // filled up.
                if (copyLength > 0) {
                    CopyMatch(buffer, ref offset, ref count);
                }
                while (count > 0) {
                    int symbol = DecodeSymbol(bitReader, tables.LiteralTree);
                    blockDone = symbol == EndOfBlock;
                    if (blockDone) {
                        break;
                    }
                    if (symbol < EndOfBlock) {
                        buffer[offset++] = (byte)symbol;
                        window.WriteByte((byte)symbol);
                        count -= 1;
                    } else if (symbol <= MaxLengthSymbol) {
                        int length = DecodeLength(bitReader, symbol);
                        int distance = DecodeDistance(bitReader, tables.DistanceTree);
                        // A distance of 0 or one larger than the window cannot be served from
                        // history, so the input is rejected.
                        if (distance < 1 || distance > window.Capacity) {
                            throw new InvalidDataException();
                        }
                        copyDistance = distance;
                        copyLength = length;
                        CopyMatch(buffer, ref offset, ref count);
                    }
                }
            }
            blockEnd = bitReader.Position;
            return offset - start;
        }

        /// <summary>
        /// Emits up to copyLength bytes and leaves the rest in copyLength for the next call. When
        /// the distance is shorter than the length, the history chunk repeats. For example,
        /// distance 2 and length 7 give three writes of 2 bytes and then 1 byte.
        /// </summary>
        private void CopyMatch(byte[] buffer, ref int offset, ref int count) {
            int length = Math.Min(copyLength, count);
            // The chunk is capped at the distance because only that many bytes exist before the
            // copy point, and repeating them reproduces an overlapping copy.
            byte[] chunk = window.CopyHistory(copyDistance, Math.Min(length, copyDistance));
            count = count - length;
            copyLength = copyLength - length;
            while (length > chunk.Length) {
                Array.Copy(chunk, 0, buffer, offset, chunk.Length);
                offset = offset + chunk.Length;
                length -= chunk.Length;
                // Each piece is also written to the window, so the history stays in step with what
                // the caller receives.
                window.Write(chunk, 0, chunk.Length);
            }
            Array.Copy(chunk, 0, buffer, offset, length);
            offset = offset + length;
            window.Write(chunk, 0, length);
        }

        /// <summary>
        /// Returns true only if count bytes were decoded before the output ended.
        /// </summary>
        public bool SkipBytes(int count) {
            byte[] buffer = new byte[1024];
            int read;
            while (count > 0 && (read = Read(buffer, 0, Math.Min(1024, count))) > 0) {
                count = count - read;
            }
            return count <= 0;
        }

        /// <summary>
        /// Decodes and discards everything that is left, which leaves the reader finished.
        /// </summary>
        public void Drain() {
            byte[] buffer = new byte[1024];
            do {
            } while (Read(buffer, 0, 1024) > 0);
        }

        /// <summary>
        /// Walks from the root one bit per edge. A stream that leads to a missing child leaves node
        /// null and fails when Symbol is read.
        /// </summary>
        private static int DecodeSymbol(BitReader reader, HuffmanNode node) {
            while (node != null && !node.IsLeaf) {
                node = reader.ReadBits(1) > 0 ? node.Right : node.Left;
            }
            return node.Symbol;
        }

        /// <summary>
        /// f.av supplies the base length and extra-bit count for the symbol. The extra bits are
        /// added as an unsigned offset.
        /// </summary>
        private static int DecodeLength(BitReader reader, int symbol) {
            int baseLength;
            int extraBits;
            f.av(symbol, out baseLength, out extraBits);
            if (extraBits > 0) {
                return baseLength + reader.ReadBits(extraBits);
            }
            return baseLength;
        }

        private static int DecodeDistance(BitReader reader, HuffmanNode tree) {
            int code = DecodeSymbol(reader, tree);
            int baseDistance = f.al[code];
            int extraBits = f.am[code];
            if (extraBits > 0) {
                int extra = reader.ReadBits(extraBits);
                return baseDistance + extra;
            }
            return baseDistance;
        }

        /// <summary>
        /// The header gives 257–288 literal/length codes, 1–32 distance codes and 4–19 code-length
        /// codes. The 3-bit lengths are stored at positions taken from f.ai.
        /// </summary>
        private void ReadDynamicTables(BitReader reader, out CodeEntry[] literals, out CodeEntry[] distances) {
            int literalCount = reader.ReadBits(5) + 257;
            int distanceCount = reader.ReadBits(5) + 1;
            int codeLengthCount = reader.ReadBits(4) + 4;
            int[] order = f.ai;
            int[] codeLengths = new int[19];
            for (int i = 0; i < codeLengthCount; i++) {
                codeLengths[order[i]] = reader.ReadBits(3);
            }
            // Builds the tree used to decode the run-length-coded lengths of both alphabets, which
            // are read as one sequence.
            HuffmanNode codeTree = f.at(f.ap(codeLengths));
            int[] lengths = ReadCodeLengths(reader, codeTree, literalCount + distanceCount);
            literals = new CodeEntry[literalCount];
            for (int i = 0; i < literalCount; i++) {
                // Each decoded code length is stored in the entry's Symbol field before f.aq
                // processes the array.
                literals[i].Symbol = lengths[i];
            }
            f.aq(literals);
            distances = new CodeEntry[distanceCount];
            for (int i = 0; i < distanceCount; i++) {
                distances[i].Symbol = lengths[i + literalCount];
            }
            f.aq(distances);
        }

        /// <summary>
        /// Symbols 0–15 are lengths themselves. Symbol 16 repeats the previous length 3–6 times,
        /// and symbols 17 and 18 skip 3–10 or 11–138 entries, which stay zero from the array's
        /// initialisation.
        /// </summary>
        private static int[] ReadCodeLengths(BitReader reader, HuffmanNode tree, int count) {
            int[] lengths = new int[count];
            int index = 0;
            while (index < count) {
                int code = DecodeSymbol(reader, tree);
                if (code < 16) {
                    lengths[index] = code;
                } else if (code == 16) {
                    int repeat = reader.ReadBits(2) + 3;
                    if (index == 0 || index + repeat > count) {
                        throw new InvalidDataException();
                    }
                    for (int i = 0; i < repeat; i++) {
                        lengths[index + i] = lengths[index - 1];
                    }
                    // The loop's index++ supplies the final step. For example, index 5 with repeat
                    // 5 fills entries 5 to 9 and continues at 10.
                    index += repeat - 1;
                } else if (code == 17) {
                    int repeat = reader.ReadBits(3) + 3;
                    if (index + repeat > count) {
                        throw new InvalidDataException();
                    }
                    index += repeat - 1;
                } else if (code == 18) {
                    int repeat = reader.ReadBits(7) + 11;
                    if (index + repeat > count) {
                        throw new InvalidDataException();
                    }
                    index += repeat - 1;
                }
                index++;
            }
            return lengths;
        }
    }

    /// <summary>
    /// Reads bits least significant first from a byte stream. Position counts the bits consumed,
    /// including bits skipped by alignment.
    /// </summary>
    private sealed class BitReader {
        private uint bitBuffer;
        private int bitsUsed;
        private int bitsAvailable;
        private Stream stream;
        internal long Position;

        internal BitReader(Stream input) {
            stream = input;
        }

        /// <summary>
        /// Pulls in whole bytes only when the buffered bits are too few. The bits left unread
        /// always number fewer than 8.
        /// </summary>
        internal int ReadBits(int count) {
            Position = Position + count;
            int needed = count - (bitsAvailable - bitsUsed);
            while (needed > 0) {
                // If the stream is at its end, ReadByte's -1 fails the checked cast with an
                // OverflowException, so truncated input throws.
                bitBuffer = bitBuffer | checked((uint)stream.ReadByte()) << bitsAvailable;
                bitsAvailable += 8;
                needed -= 8;
            }
            // Example: with 8 bits buffered, 5 used and count 6, one byte is appended at bit 8 and
            // bits 5–10 are returned. The buffer is then shifted down by 11, leaving 5 bits.
            int value = (int)(bitBuffer >> bitsUsed) & ((1 << count) - 1);
            bitsUsed += count;
            if (bitsAvailable == bitsUsed) {
                bitsAvailable = bitsUsed = 0;
                bitBuffer = 0u;
                return value;
            }
            if (bitsUsed >= 8) {
                bitBuffer >>= bitsUsed;
                bitsAvailable -= bitsUsed;
                bitsUsed = 0;
            }
            return value;
        }

        /// <summary>
        /// Drops the rest of the partial byte so that the next read starts at a byte boundary in
        /// the stream.
        /// </summary>
        internal void AlignToByte() {
            if (bitsAvailable != bitsUsed) {
                Position += bitsAvailable - bitsUsed;
            }
            bitsAvailable = bitsUsed = 0;
            bitBuffer = 0u;
        }

        internal int FillFromStream(byte[] buffer, int offset, int count) {
            int read = stream.Read(buffer, offset, count);
            // Position counts bits, so bytes read directly are shifted by 3 (times 8). It uses the
            // count actually read, which may be short, and returns it to the caller.
            Position += read << 3;
            return read;
        }
    }

    /// <summary>
    /// Ring buffer of the latest Capacity output bytes. position is where the next byte goes, and
    /// it wraps to 0 at Capacity.
    /// </summary>
    private sealed class OutputWindow {
        private byte[] buffer;
        private int position;
        internal int Capacity;
        internal long TotalWritten;

        internal OutputWindow(int capacity) {
            Capacity = capacity;
            buffer = new byte[capacity];
        }

        internal void WriteByte(byte value) {
            buffer[position++] = value;
            if (position >= Capacity) {
                position = 0;
            }
            TotalWritten++;
        }

        internal void Write(byte[] data, int offset, int count) {
            TotalWritten = TotalWritten + count;
            // Only the last Capacity bytes can matter, so they replace the whole buffer and the
            // write position restarts at 0.
            if (count >= Capacity) {
                Array.Copy(data, offset + count - Capacity, buffer, 0, Capacity);
                position = 0;
                return;
            }
            // Splits a write that crosses the end. For example, with Capacity 32769, position
            // 32760 and count 20, 9 bytes go at the end and 11 go at the start, and position
            // becomes 11.
            if (position + count > Capacity) {
                int first = Capacity - position;
                int second = position + count - Capacity;
                Array.Copy(data, offset, buffer, position, first);
                Array.Copy(data, offset + first, buffer, 0, second);
                position = second;
                return;
            }
            Array.Copy(data, offset, buffer, position, count);
            position += count;
            if (position == Capacity) {
                position = 0;
            }
        }

        /// <summary>
        /// Copies length bytes starting distance bytes behind position. Example: position 3,
        /// distance 10 and length 8 take 7 bytes from the buffer's end and 1 byte from index 0.
        /// </summary>
        internal byte[] CopyHistory(int distance, int length) {
            byte[] result = new byte[length];
            if (position < distance) {
                int wrapped = distance - position;
                if (wrapped < length) {
                    Array.Copy(buffer, Capacity - wrapped, result, 0, wrapped);
                    Array.Copy(buffer, 0, result, wrapped, length - wrapped);
                } else {
                    Array.Copy(buffer, Capacity - wrapped, result, 0, length);
                }
            } else {
                Array.Copy(buffer, position - distance, result, 0, length);
            }
            return result;
        }
    }
}

/// <summary>
/// Pairs two ints. The dynamic table reader stores code lengths in Symbol before passing the array
/// to f.aq.
/// </summary>
internal struct CodeEntry {
    public int Length;
    public int Symbol;
}
