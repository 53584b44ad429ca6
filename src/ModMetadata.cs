/*
 * Holds a mod's descriptive data, kept per language, with its folder, active flag and optional
 * picture. One constructor reads desc.xml and image.png from a mod directory; the other takes
 * ready-made data and writes both files into a directory at once. The XML has a metas root with
 * one meta element per language, and ReadXml and WriteXml read and write that same layout. The
 * public properties read through LocMeta, which picks the entry for the current UI language, so
 * one object can report different names under different cultures, and equality follows that name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Nemerle;
using Nemerle.Core;
using Nemerle.Collections;

namespace Stalker_Mod_Manager {
  internal class ModMetadata {
    /// <summary>
    /// One language's fixed set of mod details; an optional field stays None when its element is
    /// absent from the XML.
    /// </summary>
    public class Meta {
      private readonly string author;
      private readonly string description;
      private readonly option<string> gameVersion;
      private readonly string name;
      /// <summary>
      /// When read from XML this holds a full path built on the mod directory; only its file name
      /// goes back into the XML.
      /// </summary>
      private readonly option<string> readmePath;
      private readonly option<string> url;
      private readonly string version;
      public Meta(string author, string description, option<string> gameVersion, string name, option<string> readmePath,
                  option<string> url, string version) {
        this.version = version;
        this.url = url;
        this.readmePath = readmePath;
        this.name = name;
        this.gameVersion = gameVersion;
        this.description = description;
        this.author = author;
      }
      public string Author {
        get { return author; }
      }
      public string Description {
        get { return description; }
      }
      public option<string> GameVersion {
        get { return gameVersion; }
      }
      public string Name {
        get { return name; }
      }
      public option<string> ReadmePath {
        get { return readmePath; }
      }
      public option<string> Url {
        get { return url; }
      }
      public string Version {
        get { return version; }
      }
    }
    public ModMetadata(string path, string folder, bool isActive) {
      using (XmlTextReader reader = new XmlTextReader(Path.Combine(path, txtName))) {
      // With no resolver, the reader fetches no external DTDs or entities that the file refers to.
      reader.XmlResolver = null;
      _metaMap = ReadXml(reader, path);
      }
      // Any failure opening or decoding image.png, a missing file included, gives None rather than
      // an error.
      _image = _LoadImage();
      _folder = folder;
      _isActive = isActive;
      
      option<Bitmap> _LoadImage() {
        try
        {
          // A bitmap read from a stream needs that stream while it lives, so a copy is kept.
          using (FileStream stream = File.OpenRead(Path.Combine(path, imgName)))
          using (Bitmap loaded = new Bitmap(stream))
            return new option<Bitmap>.Some(new Bitmap(loaded));
        } 
        catch
        { return option<Bitmap>.None._N_constant_object; }
      }
    }
    public ModMetadata(string path, string folder, bool isActive, Hashtable<string, Meta> metaMap, option<Bitmap> image) {
      _folder = folder;
      _image = image;
      _isActive = isActive;
      // A new table is built from the given map, and both files are written into path before the
      // constructor returns.
      _metaMap = new Hashtable<string, Meta>(metaMap);
      Save(path);
    }
    public bool IsActive {
      get { return _isActive; }
    }
    public string Author {
      get { return LocMeta.Author; }
    }
    public string Description {
      get { return LocMeta.Description; }
    }
    public string Folder {
      get { return _folder; }
    }
    public option<string> GameVersion {
      get { return LocMeta.GameVersion; }
    }
    public option<Bitmap> Image {
      get { return _image; }
    }
    public string Name {
      get { return LocMeta.Name; }
    }
    public option<string> ReadmePath {
      get { return LocMeta.ReadmePath; }
    }
    public option<string> Url {
      get { return LocMeta.Url; }
    }
    public string Version {
      get { return LocMeta.Version; }
    }
    public static bool operator ==(ModMetadata m1, ModMetadata m2) {
      // Debug builds check that two mods share a folder exactly when they share a name; the result
      // compares only the localized Name.
      Debug.Assert((m1.Folder == m2.Folder) == (m1.Name == m2.Name));
      return m1.Name == m2.Name;
    }
    public static bool operator !=(ModMetadata m1, ModMetadata m2) {
      return !(m1 == m2);
    }
    public override bool Equals(object o) {
      if (o is ModMetadata m)
        return this == m;
      return false;
    }
    private void Save(string dir) {
      string imgPath = Path.Combine(dir, imgName);
      string path = Path.Combine(dir, Path.GetFileName(txtName));
      using (XmlTextWriter writer = new XmlTextWriter(path, Encoding.UTF8)) {
        writer.Formatting = Formatting.Indented;
        writer.IndentChar = '\t';
        writer.Indentation = 1;
        WriteXml(writer);
      }
      // The picture is always written as PNG under the fixed name, whatever format it was loaded
      // from. It is written through a file stream, as it is read, so both open the path alike.
      if (_image is option<Bitmap>.Some img)
        using (FileStream stream = File.Create(imgPath))
          img.val.Save(stream, ImageFormat.Png);
    }
    /// <summary>
    /// The child elements are always written in this order, though ReadXml accepts them in any
    /// order; a None value is left out rather than written empty.
    /// </summary>
    private void WriteXml(XmlWriter writer) {
      void WriteElementOptionString(string name, option<string> value) {
        if (value is option<string>.Some val)
          writer.WriteElementString(name, val.val);
      }
      void WriteMeta(string culture, Meta meta) {
        writer.WriteStartElement("meta");
        writer.WriteAttributeString("language", culture);
        writer.WriteElementString("name", meta.Name);
        writer.WriteElementString("author", meta.Author);
        writer.WriteElementString("description", meta.Description);
        writer.WriteElementString("version", meta.Version);
        // A stored readme path such as mods/x/readme.txt is written as readme.txt, and ReadXml
        // joins it back onto whatever directory it reads from.
        void WriteElementPathOption(string name, option<string> value) {
          if (value is option<string>.Some val)
            writer.WriteElementString(name, Path.GetFileName(val.val));
        }
        WriteElementOptionString("game-version", meta.GameVersion);
        WriteElementOptionString("url", meta.Url);
        WriteElementPathOption("readme", meta.ReadmePath);
        writer.WriteEndElement();
      }
      writer.WriteStartDocument();
      writer.WriteStartElement("metas");
      foreach (var entry in _metaMap)
        WriteMeta(entry.Key, entry.Value);
      writer.WriteEndElement();
      writer.WriteEndDocument();
    }
    private Hashtable<string, Meta> ReadXml(XmlReader reader, string dir) {
      Hashtable<string, Meta> map = new Hashtable<string, Meta>();
      KeyValuePair<string, Meta> ReadMeta() {
        string culture = reader.GetAttribute("language");
        // A meta without a language attribute is filed under en.
        if (null == culture)
          culture = "en";
        // A missing element leaves these defaults: an empty string for the text fields and None
        // for the optional ones.
        string author = "";
        string description = "";
        option<string> gameVersion = option<string>.None._N_constant_object;
        string name = "";
        option<string> readmePath = option<string>.None._N_constant_object;
        option<string> url = option<string>.None._N_constant_object;
        string version = "";
        string GetElement() { return reader.ReadString(); }
        // The first end element closes this meta, so the loop consumes exactly one meta block.
        // Each ReadString leaves the reader on its own end tag, so the loop's Read reaches the next
        // element whether or not line breaks stand between them.
        while (reader.Read() && reader.NodeType != XmlNodeType.EndElement) {
          if (reader.NodeType == XmlNodeType.Element)
          switch (reader.Name) {
          case "author": author = GetElement(); break;
          case "description": description = GetElement(); break;
          case "game-version": gameVersion = new option<string>.Some(GetElement()); break;
          case "name": name = GetElement(); break;
          case "readme": readmePath = new option<string>.Some(Path.Combine(dir, GetElement())); break;
          case "url": url = new option<string>.Some(GetElement()); break;
          case "version": version = GetElement(); break;
          }
        }
        return new KeyValuePair<string, Meta>(culture, new Meta(author, description, gameVersion, name, readmePath, url, version));
      }
      // MoveToContent skips the declaration and stops on the root element. The loop then looks for
      // meta elements at any depth and hands each one to ReadMeta, which reads it up to its end
      // tag.
      reader.MoveToContent();
      while (reader.Read())
        if (XmlNodeType.Element == reader.NodeType && "meta" == reader.Name) {
          KeyValuePair<string, Meta> entry = ReadMeta();
          map.Add(entry.Key, entry.Value);
        }
      return map;
    }
    /// <summary>
    /// Picks the entry keyed by the current UI language's two-letter code, for example de under a
    /// German UI. Failing that it returns whichever entry the table enumerates first. With an empty
    /// table it returns null, and the properties that read through it would then throw a
    /// NullReferenceException.
    /// </summary>
    private Meta LocMeta {
      get {
        string culture = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
        if (_metaMap.Contains(culture))
          return _metaMap[culture];
        foreach (Meta val in _metaMap.Values)
          return val;
        return null;
      }
    }
    private readonly string _folder;
    private readonly option<Bitmap> _image;
    private readonly bool _isActive;
    private readonly Hashtable<string, Meta> _metaMap;
    /// <summary>
    /// Both file names are fixed, so every mod directory uses the same pair.
    /// </summary>
    private const string imgName = "image.png";
    private const string txtName = "desc.xml";
  }

}
