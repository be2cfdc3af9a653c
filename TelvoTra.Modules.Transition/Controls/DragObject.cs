/*
 * Holds an optional desired size and a content type.
 */
using System;
using System.Windows;

namespace TelvoTra.Modules.Transition.Controls
{
    class DragObject
    {
        public Size? DesiredSize { get; set; }
        public Type ContentType { get; set; }
    }
}
