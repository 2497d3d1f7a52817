// Working replacement for the SharpEpub library, which no package registry here serves. It has
// only the members that ConvertForm calls, and builds an EPUB 2 file from a folder of page .html
// files and the images under its image folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security;
using System.Text;

namespace SharpEpub
{
    public enum TocOptions { None }

    public class Metadata
    {
        public string Language = "en";
        public string Date = "";
    }

    public class Directories
    {
        public string ImageFolder = "images";
    }

    public class Structure
    {
        public Directories Directories = new Directories();
    }

    public class Epub
    {
        public Metadata Metadata = new Metadata();
        public Structure Structure = new Structure();
        public SearchOption DirectorySearchOption = SearchOption.TopDirectoryOnly;
        private readonly string folder;

        // TocOptions.None is the only option: the NCX lists the pages by file name and nothing is
        // read from their contents.
        public Epub(string folder, TocOptions tocOptions)
        {
            this.folder = folder;
        }

        // Entry names use "/" and are relative to the folder, whatever separators the search returns.
        private static string Slashed(string path)
        {
            path = path.Replace('\\', '/');
            while (path.Contains("//"))
                path = path.Replace("//", "/");
            return path;
        }

        public void BuildToFile(string file)
        {
            string root = Slashed(folder).TrimEnd('/') + "/";
            string imageFolder = Slashed(Structure.Directories.ImageFolder).Trim('/') + "/";
            List<string> pages = new List<string>();
            List<string> images = new List<string>();
            foreach (string found in Directory.GetFiles(folder, "*", DirectorySearchOption))
            {
                string name = Slashed(found).Substring(root.Length);
                if (name.EndsWith(".html", StringComparison.OrdinalIgnoreCase) && !name.Contains("/"))
                    pages.Add(name);
                else if (name.StartsWith(imageFolder, StringComparison.OrdinalIgnoreCase))
                    images.Add(name);
            }
            pages.Sort(StringComparer.Ordinal);
            images.Sort(StringComparer.Ordinal);

            string title = SecurityElement.Escape(Path.GetFileNameWithoutExtension(file));
            string id = "urn:uuid:" + Guid.NewGuid();
            StringBuilder manifest = new StringBuilder("<item id=\"ncx\" href=\"toc.ncx\" media-type=\"application/x-dtbncx+xml\"/>");
            StringBuilder spine = new StringBuilder();
            StringBuilder navMap = new StringBuilder();
            for (int i = 0; i < pages.Count; i++)
            {
                string href = SecurityElement.Escape(Uri.EscapeUriString(pages[i]));
                manifest.Append("<item id=\"page" + i + "\" href=\"" + href + "\" media-type=\"application/xhtml+xml\"/>");
                spine.Append("<itemref idref=\"page" + i + "\"/>");
                navMap.Append("<navPoint id=\"nav" + i + "\" playOrder=\"" + (i + 1) + "\"><navLabel><text>" +
                    SecurityElement.Escape(Path.GetFileNameWithoutExtension(pages[i])) + "</text></navLabel><content src=\"" + href + "\"/></navPoint>");
            }
            for (int i = 0; i < images.Count; i++)
            {
                string ext = Path.GetExtension(images[i]).ToLowerInvariant().TrimStart('.');
                string type = ext == "jpg" ? "image/jpeg" : "image/" + ext;
                manifest.Append("<item id=\"image" + i + "\" href=\"" + SecurityElement.Escape(Uri.EscapeUriString(images[i])) + "\" media-type=\"" + type + "\"/>");
            }

            string opf = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<package xmlns=\"http://www.idpf.org/2007/opf\" version=\"2.0\" unique-identifier=\"bookid\">" +
                "<metadata xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>" + title + "</dc:title>" +
                "<dc:identifier id=\"bookid\">" + id + "</dc:identifier><dc:language>" + SecurityElement.Escape(Metadata.Language) +
                "</dc:language><dc:date>" + SecurityElement.Escape(Metadata.Date) + "</dc:date></metadata>" +
                "<manifest>" + manifest + "</manifest><spine toc=\"ncx\">" + spine + "</spine></package>";
            string ncx = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<ncx xmlns=\"http://www.daisy.org/z3986/2005/ncx/\" version=\"2005-1\"><head><meta name=\"dtb:uid\" content=\"" + id + "\"/></head>" +
                "<docTitle><text>" + title + "</text></docTitle><navMap>" + navMap + "</navMap></ncx>";
            string container = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
                "<container version=\"1.0\" xmlns=\"urn:oasis:names:tc:opendocument:xmlns:container\"><rootfiles>" +
                "<rootfile full-path=\"content.opf\" media-type=\"application/oebps-package+xml\"/></rootfiles></container>";

            List<KeyValuePair<string, byte[]>> entries = new List<KeyValuePair<string, byte[]>>();
            entries.Add(Text("mimetype", "application/epub+zip"));
            entries.Add(Text("META-INF/container.xml", container));
            entries.Add(Text("content.opf", opf));
            entries.Add(Text("toc.ncx", ncx));
            pages.AddRange(images);
            foreach (string name in pages)
                entries.Add(new KeyValuePair<string, byte[]>(name, File.ReadAllBytes(root + name)));
            WriteZip(file, entries);
        }

        private static KeyValuePair<string, byte[]> Text(string name, string text)
        {
            return new KeyValuePair<string, byte[]>(name, new UTF8Encoding(false).GetBytes(text));
        }

        // EPUB's first entry, "mimetype", must be stored uncompressed, which ZipArchive cannot do:
        // the zip records are written here, and DeflateStream compresses every other entry.
        private static void WriteZip(string file, List<KeyValuePair<string, byte[]>> entries)
        {
            DateTime now = DateTime.Now;
            ushort time = (ushort)((now.Hour << 11) | (now.Minute << 5) | (now.Second / 2));
            ushort date = (ushort)(((now.Year - 1980) << 9) | (now.Month << 5) | now.Day);
            using (BinaryWriter zip = new BinaryWriter(File.Create(file)))
            using (BinaryWriter central = new BinaryWriter(new MemoryStream()))
            {
                for (int i = 0; i < entries.Count; i++)
                {
                    byte[] name = Encoding.UTF8.GetBytes(entries[i].Key);
                    byte[] data = entries[i].Value;
                    byte[] packed = data;
                    if (i > 0)
                    {
                        MemoryStream deflated = new MemoryStream();
                        using (DeflateStream deflate = new DeflateStream(deflated, CompressionMode.Compress))
                            deflate.Write(data, 0, data.Length);
                        packed = deflated.ToArray();
                    }
                    uint offset = (uint)zip.BaseStream.Position;
                    foreach (BinaryWriter record in new BinaryWriter[] { zip, central })
                    {
                        record.Write(record == zip ? 0x04034b50u : 0x02014b50u);
                        if (record == central)
                            record.Write((ushort)20);
                        record.Write((ushort)20);
                        record.Write((ushort)0);
                        record.Write((ushort)(i > 0 ? 8 : 0));
                        record.Write(time);
                        record.Write(date);
                        record.Write(Crc32(data));
                        record.Write(packed.Length);
                        record.Write(data.Length);
                        record.Write((ushort)name.Length);
                        record.Write((ushort)0);
                        if (record == central)
                        {
                            record.Write(new byte[10]);
                            record.Write(offset);
                        }
                        record.Write(name);
                    }
                    zip.Write(packed);
                }
                uint start = (uint)zip.BaseStream.Position;
                byte[] directory = ((MemoryStream)central.BaseStream).ToArray();
                zip.Write(directory);
                zip.Write(0x06054b50u);
                zip.Write(0u);
                zip.Write((ushort)entries.Count);
                zip.Write((ushort)entries.Count);
                zip.Write(directory.Length);
                zip.Write(start);
                zip.Write((ushort)0);
            }
        }

        private static uint Crc32(byte[] data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return ~crc;
        }
    }
}
