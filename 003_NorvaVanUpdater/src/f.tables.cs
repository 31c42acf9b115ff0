/// <summary>
/// DEFLATE's tables and the Huffman builders that the Inflater calls (RFC 1951, 3.2.2 to 3.2.7).
/// </summary>
internal static class f {
    /// <summary>
    /// The order in which a dynamic block sends the lengths of the 19 code-length codes.
    /// </summary>
    internal static readonly int[] ai = { 16, 17, 18, 0, 8, 7, 9, 6, 10, 5, 11, 4, 12, 3, 13, 2, 14, 1, 15 };

    /// <summary>
    /// Base distance of each distance code. Codes 30 and 31 have a code but no distance in DEFLATE;
    /// their base 0 gives a distance the Inflater rejects.
    /// </summary>
    internal static readonly int[] al = {
        1, 2, 3, 4, 5, 7, 9, 13, 17, 25, 33, 49, 65, 97, 129, 193,
        257, 385, 513, 769, 1025, 1537, 2049, 3073, 4097, 6145, 8193, 12289, 16385, 24577, 0, 0
    };

    /// <summary>
    /// Extra bits read after each distance code.
    /// </summary>
    internal static readonly int[] am = {
        0, 0, 0, 0, 1, 1, 2, 2, 3, 3, 4, 4, 5, 5, 6, 6,
        7, 7, 8, 8, 9, 9, 10, 10, 11, 11, 12, 12, 13, 13, 0, 0
    };

    /// <summary>
    /// The fixed block's trees: literal/length codes 0-143 have 8 bits, 144-255 9, 256-279 7 and
    /// 280-287 8; the 32 distance codes have 5 bits each.
    /// </summary>
    internal static readonly HuffmanTables ah;

    static f() {
        int[] literals = new int[288];
        for (int i = 0; i < literals.Length; i++) {
            literals[i] = i < 144 ? 8 : i < 256 ? 9 : i < 280 ? 7 : 8;
        }
        int[] distances = new int[32];
        for (int i = 0; i < distances.Length; i++) {
            distances[i] = 5;
        }
        ah = ar(ap(literals), ap(distances));
    }

    /// <summary>
    /// Base length and extra bits of a length symbol (257 to 285).
    /// </summary>
    internal static void av(int symbol, out int baseLength, out int extraBits) {
        if (symbol < 265) {
            // 257 to 264 are the lengths 3 to 10 with no extra bits.
            baseLength = symbol - 254;
            extraBits = 0;
        } else if (symbol == 285) {
            baseLength = 258;
            extraBits = 0;
        } else {
            // From 265 on, every four symbols take one more extra bit and the bases double:
            // 265 gives 11 with 1 bit, 269 gives 19 with 2, 284 gives 227 with 5.
            extraBits = (symbol - 261) >> 2;
            baseLength = ((4 + ((symbol - 265) & 3)) << extraBits) + 3;
        }
    }

    /// <summary>
    /// Code entries for the given code lengths (0 for a symbol that has no code), with their
    /// canonical codes.
    /// </summary>
    internal static CodeEntry[] ap(int[] lengths) {
        CodeEntry[] entries = new CodeEntry[lengths.Length];
        for (int i = 0; i < lengths.Length; i++) {
            entries[i].Symbol = lengths[i];
        }
        aq(entries);
        return entries;
    }

    /// <summary>
    /// Gives each entry its canonical code. An entry comes in with its symbol's code length in
    /// Symbol, as ReadDynamicTables leaves it; the length moves to Length and Symbol then holds the
    /// code, whose bits are read from the highest down.
    /// </summary>
    internal static void aq(CodeEntry[] entries) {
        int[] lengthCount = new int[16];
        for (int i = 0; i < entries.Length; i++) {
            entries[i].Length = entries[i].Symbol;
            lengthCount[entries[i].Length]++;
        }
        lengthCount[0] = 0;
        int[] nextCode = new int[16];
        int code = 0;
        for (int bits = 1; bits < 16; bits++) {
            code = (code + lengthCount[bits - 1]) << 1;
            nextCode[bits] = code;
        }
        for (int i = 0; i < entries.Length; i++) {
            int length = entries[i].Length;
            entries[i].Symbol = length > 0 ? nextCode[length]++ : 0;
        }
    }

    /// <summary>
    /// The literal/length and distance trees of a block.
    /// </summary>
    internal static HuffmanTables ar(CodeEntry[] literals, CodeEntry[] distances) {
        HuffmanTables tables = new HuffmanTables();
        tables.LiteralTree = at(literals);
        tables.DistanceTree = at(distances);
        return tables;
    }

    /// <summary>
    /// The tree of the given codes: a 0 bit goes left and a 1 bit right, and each code ends at a
    /// leaf holding its entry's index as the symbol.
    /// </summary>
    internal static HuffmanNode at(CodeEntry[] entries) {
        HuffmanNode root = new HuffmanNode();
        for (int i = 0; i < entries.Length; i++) {
            HuffmanNode node = root;
            for (int bit = entries[i].Length - 1; bit >= 0; bit--) {
                if (((entries[i].Symbol >> bit) & 1) > 0) {
                    node = node.Right ?? (node.Right = new HuffmanNode());
                } else {
                    node = node.Left ?? (node.Left = new HuffmanNode());
                }
            }
            if (node != root) {
                node.IsLeaf = true;
                node.Symbol = (ushort)i;
            }
        }
        return root;
    }
}
