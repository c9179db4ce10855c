/*
 * Copies the data of an NFC tag read through Plugin.NFC into plain classes owned by this code, so
 * callers do not depend on the plugin's types. TagNFC takes the tag-level fields and turns each
 * NDEF record into a TagNFCRecord.
 */
using Plugin.NFC;

namespace RenleZa.Nucleo.Componentes {
    public class TagNFC {
        public string SerialNumber { get; set; }
        public bool IsWritable { get; set; }
        public bool IsEmpty { get; set; }
        public int Capacity { get; set; }
        public List<TagNFCRecord> Records { get; set; }

        internal TagNFC(ITagInfo tagInfo) {
            SerialNumber = tagInfo.SerialNumber;
            IsWritable = tagInfo.IsWritable;
            IsEmpty = tagInfo.IsEmpty;
            Capacity = tagInfo.Capacity;
            // A tag that reports no records gets an empty list, so callers can enumerate Records
            // without a null check.
            Records = tagInfo.Records != null
                ? tagInfo.Records.Select(r => new TagNFCRecord(r)).ToList()
                : new List<TagNFCRecord>();
        }
    }

    public class TagNFCRecord {
        public string MimeType { get; set; }
        public string ExternalType { get; set; }
        public byte[] Payload { get; set; }
        public string Uri { get; set; }
        public string Message { get; set; }

        internal TagNFCRecord(NFCNdefRecord nFCNdefRecord) {
            MimeType = nFCNdefRecord.MimeType;
            ExternalType = nFCNdefRecord.ExternalType;
            Payload = nFCNdefRecord.Payload;
            Uri = nFCNdefRecord.Uri;
            Message = nFCNdefRecord.Message;
        }
    }
}
