// Part of the MicroStation stand-in: an add-in's key-in table (MicroStation's KeyinTree XML, embedded
// deflated in the add-in), and the match of a typed key-in against its handlers.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Xml;

namespace Ustation
{
    public sealed class KeyinTable
    {
        public sealed class Handler
        {
            public string[] Words;
            public string Function;
            public string Text { get { return string.Join(" ", Words); } }
        }

        public readonly List<Handler> Handlers = new List<Handler>();

        public static KeyinTable Load(Assembly assembly, string resourceName)
        {
            Stream stream = assembly.GetManifestResourceStream(resourceName);
            if (null == stream)
                throw new InvalidOperationException("key-in table " + resourceName + " is not in " + assembly.GetName().Name);
            XmlDocument doc = new XmlDocument();
            using (stream)
            using (DeflateStream inflated = new DeflateStream(stream, CompressionMode.Decompress))
                doc.Load(inflated);

            KeyinTable table = new KeyinTable();
            foreach (XmlNode node in doc.GetElementsByTagName("KeyinHandler"))
            {
                XmlElement handler = (XmlElement)node;
                table.Handlers.Add(new Handler
                {
                    Words = handler.GetAttribute("Keyin").Split((char[])null, StringSplitOptions.RemoveEmptyEntries),
                    Function = handler.GetAttribute("Function"),
                });
            }
            return table;
        }

        // the handler whose words begin the key-in (case-insensitive), the longest such
        public Handler Match(string[] words, out string unparsed)
        {
            Handler best = null;
            foreach (Handler handler in Handlers)
            {
                if (handler.Words.Length > words.Length || (null != best && handler.Words.Length <= best.Words.Length))
                    continue;
                int i = 0;
                // Each word must match in full here, whereas MicroStation also accepts an
                // unambiguous abbreviation of a key-in word.
                while (i < handler.Words.Length && string.Equals(handler.Words[i], words[i], StringComparison.OrdinalIgnoreCase))
                    i++;
                if (i == handler.Words.Length)
                    best = handler;
            }
            unparsed = null == best ? null : string.Join(" ", words, best.Words.Length, words.Length - best.Words.Length);
            return best;
        }
    }
}
