// Stand-in for the USB HID driver of the Votum receiver (not served by any registry). No receiver is
// ever present here: Connect finds no device, so no buffer is read and no event is raised.
using System;

namespace USBHIDDRIVER
{
    /// <summary>
    /// A HID device of one vendor, opened by product id.
    /// </summary>
    public class UsbInterface
    {
        private readonly string m_vendorId;

        public UsbInterface(string vendorId, string productId)
        {
            m_vendorId = vendorId;
        }

        public bool IsConnected { get; private set; }

        /// <summary>
        /// Looks for a device with the vendor id and this product id; there is none.
        /// </summary>
        public bool Connect(string productId)
        {
            IsConnected = false;
            return IsConnected;
        }

        public void Disconnect()
        {
            IsConnected = false;
        }

        public void Write(byte[] data)
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("No device " + m_vendorId + " is connected.");
            }
        }

        public void EnableUsbBufferEvent(EventHandler handler)
        {
        }

        public void DisableUsbBufferEvent(EventHandler handler)
        {
        }

        public void EnableUsbDisconnectedEvent(EventHandler handler)
        {
        }

        public void DisableUsbDisconnectedEvent(EventHandler handler)
        {
        }

        public void StartRead()
        {
        }

        public void StopRead()
        {
        }
    }
}
