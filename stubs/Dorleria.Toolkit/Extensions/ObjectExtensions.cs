// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): type and delegate
// helpers.
using System;
using System.Runtime.InteropServices;

namespace Dorleria.Toolkit.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// Runs the action when the object is a T.
        /// </summary>
        public static void IfIsOfType<T>(this object source, Action<T> action)
        {
            if (source is T value)
            {
                action(value);
            }
        }

        /// <summary>
        /// Calls the delegate with the arguments unless it is null.
        /// </summary>
        public static object InvokeSafe(this Delegate handler, params object[] args)
        {
            return handler?.DynamicInvoke(args);
        }

        /// <summary>
        /// The structure laid out in the bytes, from the first byte on.
        /// </summary>
        public static T ToStruct<T>(this byte[] bytes) where T : struct
        {
            var handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
