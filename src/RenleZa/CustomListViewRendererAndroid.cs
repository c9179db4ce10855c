/*
 * Legacy ListView renderer that colours the pull-to-refresh spinner of a CustomListView. It reads
 * the SwipeRefreshLayout that the base ListViewRenderer keeps in a private field, using
 * reflection. It then applies the element's RefreshColor and RefreshBackgroundColor to it. Colours
 * are applied when an element is attached and again when either property-change name below is
 * raised.
 */
using System.Linq;
using RenleZa.Presentacion.Controles;
using Android.Content;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using System;
using System.ComponentModel;
using System.Reflection;
using AndroidX.SwipeRefreshLayout.Widget;
using RenleZa.Presentacion.Controles;

[assembly: ExportRenderer(typeof(RenleZa.Presentacion.Controles.CustomListView),
    typeof(RenleZa.CustomListViewRendererAndroid))]

namespace RenleZa
{
    public class CustomListViewRendererAndroid : ListViewRenderer
    {
        public CustomListView ListViewWithCustomRefreshColor
        {
            // The cast throws InvalidCastException if the attached element is not a
            // CustomListView.
            get => Element != null ? (CustomListView) Element : null;
        }

        public CustomListViewRendererAndroid(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Matching is against these exact strings. A change event carrying a different
            // property name does not recolour the spinner.
            if ("RefreshColorProperty".Equals(e.PropertyName))
            {
                ChangeRefreshColor();
            }
            else if ("RefreshBackgroundColorProperty".Equals(e.PropertyName))
            {
                ChangeRefreshColor();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            base.OnElementChanged(e);
            // Runs after base.OnElementChanged so the base renderer's setup for the new element
            // has already happened.
            ChangeRefreshColor();
        }

        private SwipeRefreshLayout GetRefreshControl()
        {
            var fields = typeof(ListViewRenderer)
                .GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

            if (fields != null)
            {

                // First throws InvalidOperationException if ListViewRenderer declares no private
                // instance field named "_refresh". The cast throws if that field holds something
                // other than a SwipeRefreshLayout.
                var result = (SwipeRefreshLayout) fields
                    .First(x => x.Name == "_refresh")
                    .GetValue(this);

                return result;
            }

            return null;
        }
        
        private void ChangeRefreshColor()
        {
            var refreshControl = GetRefreshControl();

            if (refreshControl != null)
            {
                // Passes a single colour, so the spinner uses that one colour throughout instead
                // of cycling through a scheme.
                refreshControl.SetColorSchemeColors(ListViewWithCustomRefreshColor.RefreshColor.ToAndroid());
                refreshControl.SetProgressBackgroundColorSchemeColor(ListViewWithCustomRefreshColor
                    .RefreshBackgroundColor.ToAndroid());
            }
        }
    }
}
