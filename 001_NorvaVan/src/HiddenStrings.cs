// The obfuscated build's string helpers, under the several names its callers use. The program's
// own strings are hidden behind numbers, and by the user's rule they stay hidden: gv.baz gives back
// the string's number as text, StringDecoder.Decode hands on to it, and fx.axz does nothing.
// No string is decoded here.
namespace NorvaVan
{
    internal static class gv
    {
        internal static string baz(int n)
        {
            return n.ToString();
        }
    }

    internal static class StringDecoder
    {
        internal static string Decode(int n)
        {
            return gv.baz(n);
        }
    }

    internal static class fx
    {
        internal static void axz()
        {
        }
    }
}
