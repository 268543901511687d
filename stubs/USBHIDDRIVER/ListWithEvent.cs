// Stand-in for the USB HID driver of the Votum receiver (not served by any registry): the queue of
// buffers read from the device, the sender of the driver's buffer event.
using System.Collections.Generic;

namespace USBHIDDRIVER.USB
{
    public class ListWithEvent
    {
        private readonly Queue<byte[]> m_buffers = new Queue<byte[]>();

        /// <summary>
        /// The oldest buffer read, or null when none is waiting.
        /// </summary>
        public byte[] Dequeue()
        {
            lock (m_buffers)
            {
                return m_buffers.Count > 0 ? m_buffers.Dequeue() : null;
            }
        }
    }
}
