/*
 * Copies a Plugin.NFC tag and its NDEF records into plain settable objects, converting each record
 * with TagNFCRecord; instances are created only within this assembly.
 */
using Plugin.NFC;

namespace Renrotix.Nucleo.Componentes;

public class TagNFC
{
    #region Propiedades
    public string SerialNumber { get; set; }
    public bool IsWritable { get; set; }
    public bool IsEmpty { get; set; }
    public int Capacity { get; set; }
    public List<TagNFCRecord> Records { get; set; }
    #endregion

    #region Constructores
    internal TagNFC(ITagInfo tagInfo)
    {
        SerialNumber = tagInfo.SerialNumber;
        IsWritable = tagInfo.IsWritable;
        IsEmpty = tagInfo.IsEmpty;
        Capacity = tagInfo.Capacity;
        // A tag with null Records gets an empty list, so callers can enumerate Records without a
        // null check.
        Records =    tagInfo.Records is null
                    ? new List<TagNFCRecord>()
                    : tagInfo.Records.Select(r => new TagNFCRecord(r)).ToList();
    }
    #endregion
}

public class TagNFCRecord
{
    #region Propiedades
    public string MimeType { get; set; }
    public string ExternalType { get; set; }
    public byte[] Payload { get; set; }
    public string Uri { get; set; }
    public string Message { get; set; }
    #endregion

    #region Constructores
    /// <summary>
    /// Copies each field as is; Payload holds the same array reference as the source record.
    /// </summary>
    internal TagNFCRecord(Plugin.NFC.NFCNdefRecord nFCNdefRecord)
    {
        MimeType = nFCNdefRecord.MimeType;
        ExternalType = nFCNdefRecord.ExternalType;
        Payload = nFCNdefRecord.Payload;
        Uri = nFCNdefRecord.Uri;
        Message = nFCNdefRecord.Message;
    }
    #endregion
}
