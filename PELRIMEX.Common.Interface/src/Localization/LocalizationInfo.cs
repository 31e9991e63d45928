using System.Collections.Generic;
using System.Windows;
using System;
using PELRIMEX.Common.Interface.Properties;
using System.Globalization;
using System.Threading;

namespace PELRIMEX.Interface.Localization
{
    /// <summary>
    /// Container class for localization information
    /// </summary>
    public class LocalizationInfo
    {
        /// <summary>
        /// The <see cref="DependencyProperty"/> to set
        /// </summary>
        public DependencyProperty Property
        {
            get; set;
        }

        /// <summary>
        /// The key in the <see cref="ResourceManager"/> for the string to localize
        /// </summary>
        public string ResourceKey
        {
            get; set;
        }
    }

    /// <summary>
    /// Class providing support for a localizable user interface
    /// </summary>
    public class LocalizationManager : DependencyObject
    {
        /// <summary>
        /// Dependency property to store the localization information
        /// </summary>
        public static DependencyProperty LocalizationProperty = DependencyProperty.RegisterAttached(
            "Localization", typeof(LocalizationInfo), typeof(FrameworkElement));

        /// <summary>
        /// Weak references let localized elements be garbage-collected; entries for collected
        /// elements are removed on the next UpdateResources.
        /// </summary>
        private static HashSet<WeakReference> Elements = new HashSet<WeakReference>();

        /// <summary>
        /// The UI culture of the calling thread; setting it refreshes every localized element.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                UpdateResources();
            }
        }

        /// <summary>
        /// Assign localization information to a <see cref="DependencyObject"/>; typically a <see cref="DependencyProperty"/>
        /// </summary>
        /// <param name="d">The target dependency object</param>
        /// <param name="value">The localization information</param>
        public static void SetLocalization(DependencyObject d, LocalizationInfo value)
        {
            d.SetValue(LocalizationProperty, value);

            // Only FrameworkElements are tracked, so other DependencyObjects get the value but
            // never refresh.
            if (d is FrameworkElement)
            {
                // WeakReference does not override equality, so setting an element again adds
                // another entry and it is refreshed once per entry.
                Elements.Add(new WeakReference(d));
            }
        }

        /// <summary>
        /// Retrieve localization information from a <see cref="DependencyObject"/>; typically a <see cref="DependencyProperty"/>
        /// </summary>
        /// <param name="d">The target dependency object</param>
        /// <returns>The localization information for the <see cref="DependencyObject"/></returns>
        public static LocalizationInfo GetLocalization(DependencyObject d)
        {
            return (LocalizationInfo)d.GetValue(LocalizationProperty);
        }

        /// <summary>
        /// Force a refresh of all resource strings in the <see cref="ResourceManager"/>, applying
        /// the current locale
        /// </summary>
        public static void UpdateResources()
        {
            // Dead references are collected here and removed after the loop, because removing from
            // a HashSet while enumerating it throws.
            List<WeakReference> list = new List<WeakReference>();
            foreach (var weakRef in Elements)
            {
                var element = weakRef.Target as FrameworkElement;
                if (element != null)
                {
                    var info = GetLocalization(element);
                    if (info != null)
                    {
                        // Uses the UI culture of the calling thread, so call this on the UI thread
                        // after changing that culture. SetValue needs the thread that owns the
                        // element.
                        element.SetValue(info.Property, Resources.ResourceManager.GetString(info.ResourceKey, Thread.CurrentThread.CurrentUICulture));
                    }
                }
                else
                {
                    list.Add(weakRef);
                }
            }

            foreach (var weakRef in list)
            {
                Elements.Remove(weakRef);
            }
        }
    }
}
