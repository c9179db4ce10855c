// Stands in for the package Plugin.NFC: a device without an NFC reader (not supported, not
// available, not enabled), with the types the program reads tags through. Only the members the
// program calls.
namespace Plugin.NFC
{
    public delegate void NdefMessageReceivedEventHandler(ITagInfo tagInfo);
    public delegate void NfcStatusChangedEventHandler(bool isEnabled);
    public delegate void TagListeningStatusChangedEventHandler(bool isListening);

    public static class CrossNFC
    {
        public static bool IsSupported => false;

        public static INFC Current { get; } = new NFCSinLector();
    }

    public interface INFC
    {
        bool IsAvailable { get; }
        bool IsEnabled { get; }

        event NdefMessageReceivedEventHandler OnMessageReceived;
        event NfcStatusChangedEventHandler OnNfcStatusChanged;
        event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;
        event EventHandler OniOSReadingSessionCancelled;

        void SetConfiguration(NfcConfiguration configuration);
        void StartListening();
        void StopListening();
    }

    public class NfcConfiguration
    {
        public UserDefinedMessages Messages { get; set; }
    }

    public class UserDefinedMessages
    {
        public string NFCWritingNotSupported { get; set; }
        public string NFCDialogAlertMessage { get; set; }
        public string NFCErrorRead { get; set; }
        public string NFCErrorEmptyTag { get; set; }
        public string NFCErrorReadOnlyTag { get; set; }
        public string NFCErrorCapacityTag { get; set; }
        public string NFCErrorMissingTag { get; set; }
        public string NFCErrorMissingTagInfo { get; set; }
        public string NFCErrorNotSupportedTag { get; set; }
        public string NFCErrorNotCompliantTag { get; set; }
        public string NFCErrorWrite { get; set; }
        public string NFCSuccessRead { get; set; }
        public string NFCSuccessWrite { get; set; }
        public string NFCSuccessClear { get; set; }
    }

    public interface ITagInfo
    {
        byte[] Identifier { get; }
        string SerialNumber { get; }
        bool IsWritable { get; }
        bool IsEmpty { get; }
        int Capacity { get; }
        NFCNdefRecord[] Records { get; }
    }

    public class NFCNdefRecord
    {
        public string MimeType { get; set; }
        public string ExternalType { get; set; }
        public byte[] Payload { get; set; }
        public string Uri { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// Named by an alias in the program; nothing of it is used.
    /// </summary>
    public static class NFCNDEF
    {
    }

    public static class NFCUtils
    {
        /// <summary>
        /// Upper-case hex pairs joined by the separator, e.g. {0x04, 0xA1} with ":" gives "04:A1".
        /// </summary>
        public static string ByteArrayToHexString(byte[] bytes, string separator = null)
        {
            if (bytes == null)
            {
                return string.Empty;
            }
            return string.Join(separator ?? string.Empty, bytes.Select(b => b.ToString("X2")));
        }
    }

    /// <summary>
    /// No reader: it keeps the configuration and reports listening on and off, and never reads a
    /// tag.
    /// </summary>
    internal class NFCSinLector : INFC
    {
        public NfcConfiguration Configuracion { get; private set; }

        public bool IsAvailable => false;
        public bool IsEnabled => false;

        // Without a reader no tag arrives, the status never changes and there is no iOS session.
        public event NdefMessageReceivedEventHandler OnMessageReceived { add { } remove { } }
        public event NfcStatusChangedEventHandler OnNfcStatusChanged { add { } remove { } }
        public event TagListeningStatusChangedEventHandler OnTagListeningStatusChanged;
        public event EventHandler OniOSReadingSessionCancelled { add { } remove { } }

        public void SetConfiguration(NfcConfiguration configuration)
        {
            Configuracion = configuration;
        }

        public void StartListening()
        {
            OnTagListeningStatusChanged?.Invoke(true);
        }

        public void StopListening()
        {
            OnTagListeningStatusChanged?.Invoke(false);
        }
    }
}
