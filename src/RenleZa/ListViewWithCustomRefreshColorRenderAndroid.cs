/*
 * Gives a ListView on Android a pull-to-refresh spinner in the colours set on its
 * ListViewWithCustomRefreshColor element. The renderer reads the base renderer's private
 * SwipeRefreshLayout through reflection. It applies RefreshColor and RefreshBackgroundColor to it
 * when an element is attached and again when either of the two watched property names is raised.
 */
using Android.Content;
using RenleZa.Presentacion.Controles;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Platform;
using System;
using System.ComponentModel;
using System.Linq;

namespace RenleZa
{
    public class ListViewWithCustomRefreshColorRenderAndroid : ListViewRenderer
    {
        /// <summary>
        /// Casts the base Element, so it is only valid while the attached element is a
        /// ListViewWithCustomRefreshColor.
        /// </summary>
        public ListViewWithCustomRefreshColor ListViewWithCustomRefreshColor => (ListViewWithCustomRefreshColor)Element;
  

        public ListViewWithCustomRefreshColorRenderAndroid(Context context) : base(context) { }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Both property names lead to the same call, which reapplies both colours at once.
            if ("RefreshColorProperty".Equals(e.PropertyName))
            {
                ChangeRefreshColor();
                return;
            }

            if ("RefreshBackgroundColorProperty".Equals(e.PropertyName))
            {
                ChangeRefreshColor();
                return;

            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Microsoft.Maui.Controls.ListView> e)
        {
            base.OnElementChanged(e);
            // Runs after the base call, which is where the base renderer sets up its refresh
            // layout for the new element.
            ChangeRefreshColor();
        }
        /// <summary>
        /// Finds the instance field named "_refresh" declared on ListViewRenderer; First throws
        /// InvalidOperationException if no such field exists.
        /// </summary>
        private AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout GetRefreshControl()
        {
            var fields = typeof(ListViewRenderer).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fields != null)
            {
                var field = fields.First(x => x.Name == "_refresh");
                // GetValue returns null while the layout is not yet created, and the caller then
                // skips colouring.
                return (AndroidX.SwipeRefreshLayout.Widget.SwipeRefreshLayout)field.GetValue(this);
            }
            return null;
        }

        private void ChangeRefreshColor()
        {
            var refreshControl = GetRefreshControl();
            if (refreshControl != null)
            {
                // ToAndroid converts each MAUI colour to an Android colour before it reaches the
                // SwipeRefreshLayout.
                refreshControl.SetColorSchemeColors(ListViewWithCustomRefreshColor.RefreshColor.ToAndroid());
                refreshControl.SetProgressBackgroundColorSchemeColor(ListViewWithCustomRefreshColor.RefreshBackgroundColor.ToAndroid());
            }
        }

    }
}
