using System;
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
    /// Reads and writes one property, named by path, of one object, and tells its owner when the
    /// object reports that property changed.
    /// </summary>
    public class BindingHelper
    {
        private readonly object source;
        private readonly PropertyDescriptor property;

        public BindingHelper(object source, string path, MultiBindingObjectBase owner)
        {
            this.source = source;
            property = TypeDescriptor.GetProperties(source)[path]
                ?? throw new ArgumentException($"{source.GetType().Name} has no property {path}", nameof(path));
            property.AddValueChanged(source, (s, e) => owner.SourceChanged(path));
        }

        public object GetValue()
        {
            return property.GetValue(source);
        }

        /// <summary>
        /// A value of another type is converted to the property's type first, so the text of a
        /// number or of an enum member's name can be written; one that does not convert throws.
        /// </summary>
        public void SetValue(object value)
        {
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                value = property.Converter.CanConvertFrom(value.GetType())
                    ? property.Converter.ConvertFrom(null, CultureInfo.CurrentCulture, value)
                    : Convert.ChangeType(value, property.PropertyType, CultureInfo.CurrentCulture);
            }
            property.SetValue(source, value);
        }
    }
}
