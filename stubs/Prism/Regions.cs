// Stand-in for Prism 6 (Prism.Regions): named regions hosted by ContentControls (one view shown)
// or ItemsControls such as a TabControl (every view shown, the active one selected), views
// registered into them, and navigation by view name through the container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }

        /// <summary>Any object the region's views share; the program hands the open project here.</summary>
        object Context { get; set; }
    }

    public interface IRegionCollection
    {
        /// <summary>A region is made on first use, so a view model may read it before its host exists.</summary>
        IRegion this[string regionName] { get; }
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }

        void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback);

        IRegionManager RegisterViewWithRegion(string regionName, Type viewType);
    }

    public class NavigationContext
    {
        public NavigationContext(IRegion region, Uri uri)
        {
            Region = region;
            Uri = uri;
        }

        public IRegion Region { get; }

        public Uri Uri { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(NavigationContext context, bool? result)
        {
            Context = context;
            Result = result;
        }

        public NavigationResult(NavigationContext context, Exception error)
        {
            Context = context;
            Error = error;
            Result = false;
        }

        public NavigationContext Context { get; }

        public bool? Result { get; }

        public Exception Error { get; }
    }

    public class RegionManager : IRegionManager
    {
        /// <summary>The manager that the XAML hosts (RegionManager.RegionName) join; set by the bootstrapper.</summary>
        internal static RegionManager Shell;

        /// <summary>Makes views: (type, registered name); set by the bootstrapper to the container.</summary>
        internal Func<Type, string, object> Resolve = (type, name) => throw new InvalidOperationException("No container makes the views of this region manager.");

        private readonly RegionCollection regions = new RegionCollection();

        public IRegionCollection Regions => regions;

        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback)
        {
            RequestNavigate(regionName, new Uri(source, UriKind.RelativeOrAbsolute), navigationCallback);
        }

        /// <summary>
        /// Shows the view registered for navigation under the source's name: the region's own view of
        /// that type when it has one, a new one from the container otherwise. The callback gets
        /// false, with the error, when no such view can be made.
        /// </summary>
        public void RequestNavigate(string regionName, Uri source, Action<NavigationResult> navigationCallback)
        {
            var region = regions.GetOrAdd(regionName);
            var context = new NavigationContext(region, source);
            var name = source.OriginalString;
            object view;
            try
            {
                view = region.Views.FirstOrDefault(v => v.GetType().Name == name) ?? Resolve(typeof(object), name);
            }
            catch (Exception ex)
            {
                navigationCallback?.Invoke(new NavigationResult(context, ex));
                return;
            }
            region.Activate(view);
            navigationCallback?.Invoke(new NavigationResult(context, true));
        }

        /// <summary>The view is made when the region's host appears, or now if it is already there.</summary>
        public IRegionManager RegisterViewWithRegion(string regionName, Type viewType)
        {
            var region = regions.GetOrAdd(regionName);
            region.ViewTypes.Add(viewType);
            if (region.Host != null)
            {
                region.Add(Resolve(viewType, null));
            }
            return this;
        }

        internal void AttachHost(string regionName, Control host)
        {
            var region = regions.GetOrAdd(regionName);
            region.Host = host;
            if (region.Views.Count == 0)
            {
                foreach (var type in region.ViewTypes)
                {
                    region.Add(Resolve(type, null));
                }
            }
            region.ShowActive();
        }

        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, RegionNameChanged));

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        private static void RegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((d is ContentControl || d is ItemsControl) && e.NewValue is string name)
            {
                Shell?.AttachHost(name, (Control)d);
            }
        }

        private class RegionCollection : IRegionCollection
        {
            private readonly Dictionary<string, Region> regions = new Dictionary<string, Region>();

            public IRegion this[string regionName] => GetOrAdd(regionName);

            public Region GetOrAdd(string regionName)
            {
                if (!regions.TryGetValue(regionName, out var region))
                {
                    region = new Region(regionName);
                    regions.Add(regionName, region);
                }
                return region;
            }
        }

        /// <summary>A ContentControl host shows the active view; an ItemsControl host shows them all.</summary>
        private class Region : IRegion
        {
            public Region(string name)
            {
                Name = name;
            }

            public string Name { get; }

            public object Context { get; set; }

            public Control Host { get; set; }

            public List<Type> ViewTypes { get; } = new List<Type>();

            public List<object> Views { get; } = new List<object>();

            public object ActiveView { get; private set; }

            public void Add(object view)
            {
                Views.Add(view);
                Activate(ActiveView ?? view);
            }

            public void Activate(object view)
            {
                if (!Views.Contains(view))
                {
                    Views.Add(view);
                }
                ActiveView = view;
                if (Host != null)
                {
                    ShowActive();
                }
            }

            public void ShowActive()
            {
                if (Host is ItemsControl items)
                {
                    foreach (var view in Views.Where(v => !items.Items.Contains(v)))
                    {
                        items.Items.Add(view);
                    }
                    if (items is Selector selector)
                    {
                        selector.SelectedItem = ActiveView;
                    }
                }
                else
                {
                    ((ContentControl)Host).Content = ActiveView;
                }
            }
        }
    }
}
