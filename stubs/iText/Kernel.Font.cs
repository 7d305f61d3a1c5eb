// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// A font made from TrueType bytes is registered under its own family name with a PDFsharp font
// resolver, so that PDFsharp can embed it.

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using PdfSharp.Fonts;

namespace iText.Kernel.Font
{
    public class PdfFont
    {
        // The PDFsharp family name the font bytes are registered under.
        internal readonly string FamilyName;

        internal PdfFont(string familyName)
        {
            FamilyName = familyName;
        }
    }

    public static class PdfFontFactory
    {
        public enum EmbeddingStrategy
        {
            PREFER_EMBEDDED
        }

        // Used for text that has no font of its own (iText would use Helvetica, which is not here).
        internal static PdfFont LastCreated;

        // PDFsharp always embeds the font (as a subset), whatever strategy is given.
        public static PdfFont CreateFont(byte[] fontProgram, EmbeddingStrategy embeddingStrategy)
        {
            string name;
            using (SHA1 sha = SHA1.Create())
            {
                name = "iTextStandIn-" + BitConverter.ToString(sha.ComputeHash(fontProgram)).Replace("-", "");
            }
            FontBytesResolver.Register(name, fontProgram);
            PdfFont font = new PdfFont(name);
            LastCreated = font;
            return font;
        }
    }

    // GlobalFontSettings.FontResolver can be set only once per process, so one resolver serves every
    // font registered with it, including fonts registered after it was installed.
    internal sealed class FontBytesResolver : IFontResolver
    {
        private static readonly FontBytesResolver Instance = new FontBytesResolver();
        private static readonly Dictionary<string, byte[]> Fonts = new Dictionary<string, byte[]>();

        internal static void Register(string familyName, byte[] fontBytes)
        {
            lock (Fonts)
            {
                Fonts[familyName] = fontBytes;
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = Instance;
                }
            }
        }

        // Bold and italic are not asked for by the caller; every request gets the regular face.
        public FontResolverInfo ResolveTypeface(string familyName, bool isBold, bool isItalic)
        {
            lock (Fonts)
            {
                return Fonts.ContainsKey(familyName) ? new FontResolverInfo(familyName) : null;
            }
        }

        public byte[] GetFont(string faceName)
        {
            lock (Fonts)
            {
                return Fonts.TryGetValue(faceName, out byte[] bytes) ? bytes : null;
            }
        }
    }
}
