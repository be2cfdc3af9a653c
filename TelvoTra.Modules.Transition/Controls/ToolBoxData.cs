/*
 * Pairs an image URL string with a Type; both are set only by the constructor.
 */
using System;

namespace TelvoTra.Modules.Transition.Controls
{
    public class ToolBoxData
    {
        public string ImageUrl { get; private set; }

        public Type Type { get; private set; }

        public ToolBoxData(string imageUrl, Type type)
        {
            ImageUrl = imageUrl;
            Type = type;
        }
    }
}
