/*
 * Shows and removes badges on toolbar menu items for a MAUI page. Each call is queued on the
 * page's dispatcher. The native Toolbar is found by the action_bar resource id on the activity
 * stored by MainActivity. The MAUI ToolbarItem is matched to a native menu item by its index, and
 * drawing is delegated to BadgeDrawableAndroid.
 */
using Android.Graphics.Drawables;
using RenleZa.Nucleo.Implementaciones;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace RenleZa
{
    using AndroidX.AppCompat.Widget;
    using Android.Content;
    using Android.Runtime;
    using Android.Views;
    using Microsoft.Maui.Controls.Compatibility.Platform.Android;
    using Microsoft.Maui.Controls.Platform;
    using Microsoft.Maui.Handlers;
    using Microsoft.Maui.Platform;
    using System;
    public class ToolbarItemBadgeServiceAndroid : IToolbarItemBadgeService
    {
        public void SetBadge(Page page, ToolbarItem item, string value, Microsoft.Maui.Graphics.Color backgroundColor, Microsoft.Maui.Graphics.Color textColor)
        {
            // DispatchAsync queues the work on the page's UI dispatcher, so native views are
            // touched on the right thread. The method returns before the badge is drawn.
            page.Dispatcher.DispatchAsync(() =>
            {
                // Resolves to null, and the work is skipped, when the stored activity is not a
                // MainActivity or has no Toolbar with that id.
                var toolbar = (MainActivity.GetCurrentActivity() as MainActivity)?.FindViewById<Toolbar>(Resource.Id.action_bar);

                if (toolbar != null)
                {
                    // Assumes the native menu lists items in the same order as page.ToolbarItems.
                    // For example, the third ToolbarItem (index 2) is badged only if the menu has
                    // at least 3 items.
                    var itemPosition = page.ToolbarItems.IndexOf(item);

                    if (toolbar.Menu.Size() > itemPosition)
                    {
                        var menuItem = toolbar.Menu.GetItem(itemPosition);

                        // A null or empty value draws a count badge of 0 instead of a text badge.
                        if (!string.IsNullOrEmpty(value))
                            BadgeDrawableAndroid.SetBadgeText(MainActivity.GetCurrentActivity(), menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                        else
                            BadgeDrawableAndroid.SetBadgeCount(MainActivity.GetCurrentActivity(), menuItem, 0, backgroundColor.ToAndroid(), textColor.ToAndroid());
                    }
                }
            }
            );
        }

        public void RemoveBadge(Page page, ToolbarItem item)
        {
            page.Dispatcher.DispatchAsync(() => {
                // Unlike SetBadge, the activity is not null-checked here. The as-cast gives null
                // when the view is not an AndroidX Toolbar.
                var toolbar = MainActivity.GetCurrentActivity().FindViewById(Resource.Id.action_bar) as Toolbar;

                if (toolbar != null)
                {
                    var itemPosition = page.ToolbarItems.IndexOf(item);

                    if (toolbar.Menu.Size() > itemPosition)
                    {
                        var menuItem = toolbar.Menu.GetItem(itemPosition);
                        BadgeDrawableAndroid.RemoveBadge(MainActivity.GetCurrentActivity(), menuItem);
                    }
                }
            }
            );
        }
    }
}
