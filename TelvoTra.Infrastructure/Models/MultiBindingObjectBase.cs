using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Prism.Mvvm;

namespace TelvoTra.Infrastructure.Models
{
    /// <summary>
    /// Base of MultiBindingObject: the marker shown when the objects disagree, and the one change
    /// notification its indexer raises.
    /// </summary>
    public abstract class MultiBindingObjectBase : BindableBase
    {
        /// <summary>
        /// Read from the indexer when the associated objects hold different values.
        /// </summary>
        public static object MultipleValue { get; } = new object();

        /// <summary>
        /// While false, changes of the associated objects are not passed on.
        /// </summary>
        public bool NotifyPropertyChangedEnabled { get; set; } = true;

        /// <summary>
        /// Tells bindings that the indexer's values may have changed; a path of null means every
        /// path.
        /// </summary>
        protected virtual void NotifyPropertyChanged(string path = null)
        {
            if (NotifyPropertyChangedEnabled)
            {
                RaisePropertyChanged("Item[]");
            }
        }

        internal void SourceChanged(string path)
        {
            NotifyPropertyChanged(path);
        }
    }

    /// <summary>
    /// Reads and writes the property at the end of a dotted path, such as
    /// "Form.Value.ActiveLayout.Width", of one object. The path is walked on every use, so a step
    /// that is replaced (another ActiveLayout) is followed; every object on the way that notifies
    /// is watched, weakly, for its step, and a change tells the owner.
    /// </summary>
    public class BindingHelper
    {
        private readonly object source;
        private readonly string path;
        private readonly string[] steps;
        private readonly MultiBindingObjectBase owner;
        private readonly List<(INotifyPropertyChanged notifier, string step)> watched = new List<(INotifyPropertyChanged, string)>();

        public BindingHelper(object source, string path, MultiBindingObjectBase owner)
        {
            this.source = source;
            this.path = path;
            this.owner = owner;
            steps = path.Split('.');
            Watch();
        }

        /// <summary>
        /// The object that holds the path's last property, with that property; null when a step on
        /// the way is null. A name that the object does not have throws.
        /// </summary>
        private object Walk(out PropertyDescriptor property)
        {
            var target = source;
            property = null;
            for (int i = 0; target != null; i++)
            {
                property = TypeDescriptor.GetProperties(target)[steps[i]]
                    ?? throw new ArgumentException($"{target.GetType().Name} has no property {steps[i]}", nameof(path));
                if (i == steps.Length - 1)
                {
                    return target;
                }
                target = property.GetValue(target);
            }
            return null;
        }

        private void Watch()
        {
            foreach (var (notifier, step) in watched)
            {
                PropertyChangedEventManager.RemoveHandler(notifier, StepChanged, step);
            }
            watched.Clear();
            var target = source;
            for (int i = 0; target != null && i < steps.Length; i++)
            {
                if (target is INotifyPropertyChanged notifier)
                {
                    PropertyChangedEventManager.AddHandler(notifier, StepChanged, steps[i]);
                    watched.Add((notifier, steps[i]));
                }
                target = i + 1 < steps.Length ? TypeDescriptor.GetProperties(target)[steps[i]]?.GetValue(target) : null;
            }
        }

        private void StepChanged(object sender, PropertyChangedEventArgs e)
        {
            Watch();
            owner.SourceChanged(path);
        }

        public object GetValue()
        {
            var target = Walk(out var property);
            return target == null ? null : property.GetValue(target);
        }

        /// <summary>
        /// A value of another type is converted to the property's type first, so the text of a
        /// number or of an enum member's name, or a number for an enum, can be written; one that
        /// does not convert throws. Nothing is written where the path ends in null.
        /// </summary>
        public void SetValue(object value)
        {
            var target = Walk(out var property);
            if (target == null)
            {
                return;
            }
            var type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            if (value != null && !type.IsInstanceOfType(value))
            {
                value = type.IsEnum && !(value is string) ? Enum.ToObject(type, value)
                    : property.Converter.CanConvertFrom(value.GetType())
                    ? property.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value)
                    : Convert.ChangeType(value, type, CultureInfo.CurrentCulture);
            }
            property.SetValue(target, value);
        }
    }
}
