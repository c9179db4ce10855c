/*
 * Second legacy renderer for CustomPicker with the same alignment and borderless-background
 * behaviour. It also records the native placeholder colour and background when the element first
 * attaches. That way the captured default can be applied again, and the cached background restored
 * when the border is not hidden.
 */
using RenleZa.Presentacion.Controles;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using AndroidX.Core.Graphics.Drawable;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Compatibility.Platform.Android;
using Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using System;
using System.ComponentModel;

[assembly: ExportRenderer(typeof(CustomPicker), typeof(RenleZa.CustomPickerRendererAndroidOriginal))]

namespace RenleZa
{
    public class CustomPickerRendererAndroidOriginal : Microsoft.Maui.Controls.Compatibility.Platform.Android.AppCompat.PickerRenderer
    {
        public CustomPicker CustomPicker { get => Element != null ? (CustomPicker)Element : null; }
        
        /// <summary>
        /// Captured once, when the element is first attached and the native control exists.
        /// </summary>
        private Microsoft.Maui.Graphics.Color DefaultPlaceholderColor;
        
        /// <summary>
        /// Holds the control's original background. It is cached on the first HideBorder call that
        /// finds a control, and reused as the restore value afterwards.
        /// </summary>
        private Drawable GradientDrawableDefgault;
        public CustomPickerRendererAndroidOriginal(Context context) : base(context)
        {
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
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
            // Runs only for the first element attached. The default placeholder colour is captured
            // only if the native control already exists at that point.
            if (null != e.NewElement && null == e.OldElement)
            {
                if (null != Control)
                    DefaultPlaceholderColor = new Android.Graphics.Color((int)Control.HintTextColors).ToColor();
                ChangeTextAlignment();
                HideBorder();
            }
        }

        private void ChangeTextAlignment()
        {
            if (null != Control)
            {
                // Left, Center and Rigth map to the matching gravity. Any other value keeps the
                // existing Gravity.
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
                // The requested colour is applied first. The check below compares it with the
                // captured default using colour equality.
                Control.SetHintTextColor(CustomPicker.PlaceholderColor.ToAndroid());
                
                if (CustomPicker.PlaceholderColor.Equals(DefaultPlaceholderColor))
                {
                    Control.SetHintTextColor(DefaultPlaceholderColor.ToAndroid());
                }
            }
        }

        private void HideBorder()
        {
            if (null != Control)
            {
                // Caching only while the field is null means a background installed by this method
                // never overwrites the original.
                if (GradientDrawableDefgault==null ) {
                    GradientDrawableDefgault = Control.Background;
                }

                if (CustomPicker.HideBorder)
                {
                    var gd = new GradientDrawable();
                    gd.SetStroke(0, Colors.Transparent.ToAndroid());
                    Control.SetBackground(gd);
                }
                else
                {
                    // Restores the background captured on the first call, not whatever the control
                    // currently shows.
                    Control.SetBackground(GradientDrawableDefgault);
                    
                }

            }
        }
    }
}
