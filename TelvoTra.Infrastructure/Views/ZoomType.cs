/*
 * Lets a zoom setting be written as text, for example in XAML. The converter turns FitToWidth,
 * FitToHeight and ShowAll into shared instances of the matching classes, and the listed spellings
 * of none and null into null. Any other string becomes a fixed ratio.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

namespace TelvoTra.Infrastructure.Views {
    [TypeConverter( typeof( ZoomTypeConverter ) )]
    public abstract class ZoomType {
    }
    public sealed class ZoomTypeFitToWidth : ZoomType {
    }
    public sealed class ZoomTypeFitToHeight : ZoomType {
    }
    public sealed class ZoomTypeShowAll : ZoomType {
    }
    public class ZoomTypeSpecRatio : ZoomType {
        public double Zoom { get; set; }
    }

    public class ZoomTypeConverter : TypeConverter {
        /// <summary>
        /// One instance per mode is shared by every conversion. The null entries make TryGetValue
        /// succeed, so those words return null instead of reaching the number parser.
        /// </summary>
        private static Dictionary<string, ZoomType> Instances { get; } = new Dictionary<string, ZoomType> {
            ["FitToWidth"] = new ZoomTypeFitToWidth(),
            ["FitToHeight"] = new ZoomTypeFitToHeight(),
            ["ShowAll"] = new ZoomTypeShowAll(),
            ["None"] = null,
            ["none"] = null,
            ["Null"] = null,
            ["null"] = null,
        };
        public override bool CanConvertFrom( ITypeDescriptorContext context, Type sourceType ) {
            return sourceType == typeof( string );
        }

        public override object ConvertFrom( ITypeDescriptorContext context, CultureInfo culture, object value ) {
            var str = value as string;
            if( str != null ) {
                if( Instances.TryGetValue( str, out ZoomType type ) ) {
                    return type;
                }
                // Any other text is taken as a numeric ratio; double.Parse uses the culture the
                // converter is given and throws on text that is not a number, for example "1.5"
                // gives Zoom 1.5.
                return new ZoomTypeSpecRatio() {
                    Zoom = double.Parse( str, culture ),
                };
            }
            // A non-string value gives null rather than an error.
            return null;
        }
    }
}
