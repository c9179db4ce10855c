// Stands in for the packages ZXing.Net.Maui and ZXing.Net.Maui.Controls: the camera reader view
// and its options and results. Only the members the program calls. With no camera here, the host
// hands a read code to the view through CameraBarcodeReaderView.EntregarCodigo.
using Microsoft.Maui.Controls;
using ZXing.Net.Maui;

namespace ZXing.Net.Maui
{
    [Flags]
    public enum BarcodeFormat
    {
        QrCode = 1
    }

    public class BarcodeReaderOptions
    {
        public BarcodeFormat Formats { get; set; }
        public bool AutoRotate { get; set; }
        public bool Multiple { get; set; }
        public bool TryHarder { get; set; }
    }

    public class BarcodeResult
    {
        public BarcodeResult(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }

    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results)
        {
            Results = results;
        }

        public BarcodeResult[] Results { get; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public static readonly BindableProperty OptionsProperty =
            BindableProperty.Create(nameof(Options), typeof(BarcodeReaderOptions), typeof(CameraBarcodeReaderView));

        public static readonly BindableProperty IsDetectingProperty =
            BindableProperty.Create(nameof(IsDetecting), typeof(bool), typeof(CameraBarcodeReaderView), true);

        public event EventHandler<BarcodeDetectionEventArgs> BarcodesDetected;

        public BarcodeReaderOptions Options
        {
            get => (BarcodeReaderOptions)GetValue(OptionsProperty);
            set => SetValue(OptionsProperty, value);
        }

        public bool IsDetecting
        {
            get => (bool)GetValue(IsDetectingProperty);
            set => SetValue(IsDetectingProperty, value);
        }

        /// <summary>
        /// The camera has read <paramref name="valor"/>: raises BarcodesDetected while the view is
        /// detecting. Returns whether it was raised.
        /// </summary>
        public bool EntregarCodigo(string valor)
        {
            if (!IsDetecting)
            {
                return false;
            }
            BarcodesDetected?.Invoke(this, new BarcodeDetectionEventArgs(new[] { new BarcodeResult(valor) }));
            return true;
        }
    }
}
