using System.Data;
using System.IO;
using System.IO.Compression;

/// <summary>
/// How the data set of a DataSetPersister file is stored: plain XML or compressed XML. The number
/// of each value is written into the file.
/// </summary>
public enum DataSetFormat
{
    None = 0,
    Compressed = 1
}

/// <summary>
/// Writes a data set, with its schema, to a stream and reads it back, compressing the XML with
/// deflate when asked.
/// </summary>
public static class DataSetCodec
{
    /// <summary>
    /// Writes the data set and its schema to the stream in the given format.
    /// </summary>
    public static void Write(Stream stream, DataSet dataSet, DataSetFormat mode)
    {
        if (mode == DataSetFormat.Compressed)
        {
            // leaveOpen keeps the caller's stream usable; disposing the deflate stream flushes
            // the last block.
            using (DeflateStream compressed = new DeflateStream(stream, CompressionMode.Compress, true))
            {
                dataSet.WriteXml(compressed, XmlWriteMode.WriteSchema);
            }
        }
        else
        {
            dataSet.WriteXml(stream, XmlWriteMode.WriteSchema);
        }
    }

    /// <summary>
    /// Reads the data set and its schema from the stream. The data is decompressed when the mode
    /// is Compressed or the compressed flag is set.
    /// </summary>
    public static void Read(Stream stream, DataSet dataSet, DataSetFormat mode, bool compressed)
    {
        if (mode == DataSetFormat.Compressed || compressed)
        {
            using (DeflateStream decompressed = new DeflateStream(stream, CompressionMode.Decompress, true))
            {
                dataSet.ReadXml(decompressed, XmlReadMode.ReadSchema);
            }
        }
        else
        {
            dataSet.ReadXml(stream, XmlReadMode.ReadSchema);
        }
    }
}
