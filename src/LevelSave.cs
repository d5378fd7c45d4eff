using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// A game in progress: where each block stood once shuffled and the moves made since, so the
/// board is rebuilt by replaying them.
/// </summary>
public class LevelSave
{
    public class BlockCell
    {
        public int number;
        public int x;
        public int y;
    }

    /// <summary>
    /// The cell a block moved from.
    /// </summary>
    public class Cell
    {
        public int x;
        public int y;
    }

    public LevelSize size;
    public List<BlockCell> blocks = new List<BlockCell>();
    public List<Cell> registeredMoves = new List<Cell>();
    public int moves;
    public float time;

    private static XmlSerializer serializer = new XmlSerializer(typeof(LevelSave));

    public static LevelSave LoadFromString(string text)
    {
        // As for the remote settings, DTDs are ignored and nothing external is resolved.
        var readerSettings = new XmlReaderSettings
        {
            DtdProcessing = DtdProcessing.Ignore,
            XmlResolver = null
        };
        using (var reader = XmlReader.Create(new StringReader(text), readerSettings))
        {
            return (LevelSave)serializer.Deserialize(reader);
        }
    }

    public string SaveToString()
    {
        using (var writer = new StringWriter())
        {
            serializer.Serialize(writer, this);
            return writer.ToString();
        }
    }
}
