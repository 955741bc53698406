namespace ShareLINK
{
    /// <summary>
    /// Handler of USBWatcher.DeviceInserted and DeviceRemoved; sHardwareKey is the device's instance id, the key
    /// USBScan files the device under.
    /// </summary>
    delegate void USBWatcherEventDelegate(string sHardwareKey);
}
