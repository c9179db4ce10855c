/*
 * List cell for a notification whose ParentBindingContext, a two-way bindable property holding any
 * object and null by default, lets its markup bind to a context outside the row's own item; the
 * constructor only loads the compiled XAML.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using System.Diagnostics.CodeAnalysis;

namespace Renrotix.Presentacion.Vista.Elemento
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CeldaNotificacion : ViewCell
    {
        public static BindableProperty ParentBindingContextProperty = BindableProperty.Create("ParentBindingContext", typeof(object), typeof(CeldaNotificacion), null, BindingMode.TwoWay);

        public object ParentBindingContext
        {
            get { return GetValue(ParentBindingContextProperty); }
            set { SetValue(ParentBindingContextProperty, value); }
        }

        public CeldaNotificacion()
        {
            InitializeComponent();
        }
    }
}
