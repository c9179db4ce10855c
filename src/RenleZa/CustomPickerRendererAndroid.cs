/*
 * Legacy AppCompat picker renderer for CustomPicker that adds placeholder colour, horizontal text
 * alignment and an optional borderless background. Setup runs once, when an element is first
 * attached. After that, only TextAlignment and PlaceholderColor changes are reapplied. HideBorder
 * is read at attach time only.
 */
using RenleZa.Presentacion.Controles;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Graphics.Drawable;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using System;
using System.ComponentModel;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(RenleZa.CustomPickerRendererAndroid))]

namespace RenleZa
{
    public class CustomPickerRendererAndroid : Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat.PickerRenderer
    {
        /// <summary>
        /// Returns null when no element is attached. Otherwise the cast throws if the element is
        /// not a CustomPicker.
        /// </summary>
        public CustomPicker CustomPicker { get => Element != null ? (CustomPicker)Element : null; }

        public CustomPickerRendererAndroid(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            // Property names are matched literally. Any other property change is left to the base
            // renderer.
            if ("TextAlignment".Equals(e.PropertyName))
            {
                ChangeTextAlignment();
            }
            else if ("PlaceholderColor".Equals(e.PropertyName))
            {
                ChangePlaceholderColor();
            }
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // The condition holds only on the first attach (a new element and no previous one).
            // Swapping one element for another skips this setup.
            if (null != e.NewElement && null == e.OldElement)
            {
                if (null != Control)
                {
                    // The hint text colour is what the native control uses to draw the placeholder
                    // while nothing is selected.
                    Control.SetHintTextColor(CustomPicker.PlaceholderColor.ToAndroid());
                }

                ChangeTextAlignment();
                HideBorder();
            }
        }

        private void ChangeTextAlignment()
        {
            if (null != Control)
            {
                // Maps the three enum values to Android gravity. Any other value leaves the
                // current Gravity untouched.
                switch (CustomPicker.TextAlignment)
                {
                    case CustomPickerTextAlignment.Left:
                        Control.Gravity = GravityFlags.Left;
                        break;
                    case CustomPickerTextAlignment.Center:
                        Control.Gravity = GravityFlags.Center;
                        break;
                    case CustomPickerTextAlignment.Rigth:
                        Control.Gravity = GravityFlags.Right;
                        break;
                    default:
                        break;
                }
            }
        }

        private void ChangePlaceholderColor()
        {
            if (null != Control)
            {
                Control.SetHintTextColor(CustomPicker.PlaceholderColor.ToAndroid());
            }
        }

        private void HideBorder()
        {
            if (null != Control)
            {
                // The control's current background is read before any change. In the non-hidden
                // branch it is set back unchanged.
                var gradientDrawable = Control.Background;
                if (CustomPicker.HideBorder)
                {
                    // A GradientDrawable with no fill and a zero-width transparent stroke draws
                    // nothing visible. This removes the default underline while keeping a non-null
                    // background.
                    var gd = new GradientDrawable();
                    gd.SetStroke(0, Colors.Transparent.ToAndroid());
                    Control.SetBackground(gd);
                }
                else
                {
                    Control.SetBackground(gradientDrawable);
                }

            }
        }
    }
}
