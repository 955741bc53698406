namespace ShareLINK
{
    /// <summary>
    /// A USB device served by the mass-storage driver (USBSTOR), such as the pen; USBPort.GetDevice returns one for
    /// such a device so its disk can be looked up by its SoftwareKey.
    /// </summary>
    public class USBMassStorageDevice : USBDevice
    {
    }
}
