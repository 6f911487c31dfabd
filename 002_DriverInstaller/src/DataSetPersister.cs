using System;
using System.Data;
using System.IO;
using System.Xml;

/// <summary>
/// Base class to persist a DataSet in an XML file
/// </summary>
public abstract class DataSetPersister
{
    /// <summary>
    /// The compression format used when saving
    /// </summary>
    private DataSetFormat baseCompressionMode = DataSetFormat.Compressed;

    /// <summary>
    /// The compression format of the loaded file
    /// </summary>
    private DataSetFormat savedCompressionMode;

    /// <summary>
    /// Flag handed on when the data set is loaded. Default is false.
    /// </summary>
    private bool isCompressed;

    /// <summary>
    /// File path of this resource on the disk
    /// </summary>
    private string filePath;

    protected abstract int GetTableCount();
    protected abstract System.Data.DataSet CreateDataSet(int tableCount);

    /// <summary>
    /// Gets the compression format used when saving
    /// </summary>
    protected DataSetFormat GetCompressionMode()
    {
        return baseCompressionMode;
    }

    /// <summary>
    /// Sets the compression format used when saving
    /// </summary>
    protected void SetCompressionMode(DataSetFormat value)
    {
        baseCompressionMode = value;
    }

    /// <summary>
    /// Gets the compression format of the loaded file
    /// </summary>
    protected DataSetFormat GetLoadedCompressionMode()
    {
        return savedCompressionMode;
    }

    protected bool IsCompressed()
    {
        return isCompressed;
    }

    protected void SetCompressed(bool value)
    {
        isCompressed = value;
    }

    /// <summary>
    /// Gets the file path for this resource
    /// </summary>
    public string GetFilePath()
    {
        return filePath;
    }

    /// <summary>
    /// Sets the file path for this resource
    /// </summary>
    public void SetFilePath(string value)
    {
        filePath = value;
    }

    protected void SaveDataSet(System.Data.DataSet dataSet)
    {
        // The path must be set before either save or load.
        if (filePath == null)
        {
            throw new ApplicationException(StringTable.GetString(289381663));
        }

        // save document to memory stream
        byte[] documentBytes;
        // The whole document is first built in memory, so the file is opened, and truncated, only
        // once serialization has succeeded.
        using (MemoryStream memoryStream = new MemoryStream())
        {
            XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, System.Text.Encoding.UTF8);
            xmlTextWriter.WriteStartDocument();
            xmlTextWriter.WriteStartElement(StringTable.GetString(289381686), StringTable.GetString(289381664));
            xmlTextWriter.WriteStartElement(StringTable.GetString(289381704), StringTable.GetString(289381664));
            // The header records format version 1; LoadDataSet reads the compression attribute
            // only when this value is 1.
            xmlTextWriter.WriteAttributeString(StringTable.GetString(289381757), 1.ToString());
            xmlTextWriter.WriteAttributeString(StringTable.GetString(289381743),
                GetTableCount().ToString());
            // The save-time compression mode is stored as an integer so that load can decode the
            // payload.
            xmlTextWriter.WriteAttributeString(StringTable.GetString(289381785), 
                ((int)baseCompressionMode).ToString());
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteStartElement(StringTable.GetString(289381770), StringTable.GetString(289381664));

            // dump the dataset to memory stream
            using (MemoryStream dataStorageStream = new MemoryStream())
            {
                // The data set is serialized with the chosen compression and embedded as Base64
                // text inside the XML.
                DataSetCodec.Write(dataStorageStream, dataSet, baseCompressionMode);
                byte[] serializedDataSet = dataStorageStream.ToArray();
                dataStorageStream.Close();

                // dump dataset xml into document
                xmlTextWriter.WriteBase64(serializedDataSet, 0, serializedDataSet.Length);
            }

            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndElement();
            xmlTextWriter.WriteEndDocument();
            xmlTextWriter.Flush();
            documentBytes = memoryStream.ToArray();
            memoryStream.Close();
        }

        // write document to disk
        using (FileStream documentFile = new FileStream(filePath, FileMode.Create, FileAccess.Write))
        {
            documentFile.Write(documentBytes, 0, documentBytes.Length);
            documentFile.Close();
        }
    }

    /// <summary>
    /// Loads dataset from saved file
    /// </summary>
    /// <returns>The loaded dataset</returns>
    protected System.Data.DataSet LoadDataSet()
    {
        if (filePath == null)
        {
            throw new ApplicationException(StringTable.GetString(289381663));
        }

        // load document
        XmlDocument documentXml = new XmlDocument();
        // With no resolver, external resources referenced by the file are not fetched during Load.
        documentXml.XmlResolver = null;
        documentXml.Load(filePath);
        XmlNamespaceManager nsManager = new XmlNamespaceManager(documentXml.NameTable);
        nsManager.AddNamespace(StringTable.GetString(289381821), StringTable.GetString(289381664));

        // get serialized dataset
        XmlNode headerNode = documentXml.DocumentElement.SelectSingleNode(StringTable.GetString(289381794), nsManager);
        if (headerNode == null)
        {
            throw new ApplicationException(StringTable.GetString(289381854));
        }
        XmlElement headerElement = (XmlElement)headerNode;       
        string versionStr = headerElement.GetAttribute(StringTable.GetString(289381757));
        // A missing or non-numeric version attribute makes int.Parse throw.
        int version = int.Parse(versionStr);
        if (version == 1)
        {
            string compressionMode = headerElement.GetAttribute(StringTable.GetString(289381785));
            savedCompressionMode = (DataSetFormat)int.Parse(compressionMode);
        }
        else if (version == 0)
        {
            // Version 0 files carry no compression attribute and are read as uncompressed.
            savedCompressionMode = DataSetFormat.None;
        }
        else if (version > 1)
        {
            // Versions newer than 1 are refused, with the supported version appended to the
            // message; negative versions match no branch and keep the previous compression mode.
            throw new ApplicationException(StringTable.GetString(289381874) + 1);
        }

        string tableCountStr = headerElement.GetAttribute(StringTable.GetString(289381743));
        int tableCount = int.Parse(tableCountStr);
        // The table count saved in the header is handed to the subclass to build an empty data set
        // before it is filled.
        System.Data.DataSet dataSet = CreateDataSet(tableCount);
        
        XmlNode dataNode = documentXml.DocumentElement.SelectSingleNode(StringTable.GetString(289381383), nsManager);
        if (dataNode == null)
        {
            throw new ApplicationException(StringTable.GetString(289381425));
        }
        XmlElement dataElement = (XmlElement)dataNode;
        byte[] dataSetBytes = System.Convert.FromBase64String(dataElement.InnerText);
        using (MemoryStream memoryStream = new MemoryStream(dataSetBytes))
        {
            // The payload is decoded with the mode read from the file, not the current save mode.
            DataSetCodec.Read(memoryStream, dataSet, savedCompressionMode, IsCompressed());
        }
        return dataSet;
    }
}
