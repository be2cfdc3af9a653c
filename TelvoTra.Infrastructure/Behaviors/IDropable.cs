/*
 * Contract for a drop target taking data at an index, which defaults to -1 when omitted.
 */
using System;

namespace TelvoTra.Infrastructure.Behaviors
{
    public interface IDropable
    {
        Type DataType { get; }

        void Drop(object data, int index = -1);
    }
}
