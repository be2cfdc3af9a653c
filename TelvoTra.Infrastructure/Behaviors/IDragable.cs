/*
 * Contract for a drag source that reports its data type and removes a dragged item.
 */
using System;

namespace TelvoTra.Infrastructure.Behaviors
{
    public interface IDragable
    {
        Type DataType { get; }

        void Remove(object i);
    }
}
