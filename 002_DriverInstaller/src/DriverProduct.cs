/*
 * Builds a product entry from the first installed driver that the driver helper reports for the
 * RegisteredProvider class and one service. The name, file list and label all come from that
 * driver record. The helper is disposed even if the lookup throws, and an empty result aborts
 * construction with an exception. IsCompatibleWith accepts every driver.
 */
using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// This class represents a device driver
/// </summary>
public sealed class DriverProduct : PackageNode
{
    public DriverProduct()
    {
        name = StringTable.GetString(289385150);
        DriverFileHelper registry = new DriverFileHelper(RegisteredProvider.ProviderId);
        try
        {
           DriverFileHelper.InstalledDriver[] usb_drivers = registry.GetDriversOfService(StringTable.GetString(289385150));
            if (usb_drivers.Length == 0)
            {
                throw new Exception(StringTable.GetString(289402160));
            }
            // Only the first record is used. Path.GetFileName keeps just the file name, so a path
            // ending in \drv.sys becomes drv.sys.
            string driver_name = Path.GetFileName(usb_drivers[0].GetFilePath());
            files = new System.Collections.Generic.List<ComClassInfo>();
            files.Add(new ComClassInfo(RegisteredProvider.ProviderId, driver_name, usb_drivers[0].GetInfPath(), 
                usb_drivers[0].GetVersion(), this));

           label =  usb_drivers[0].GetLabel();
        }
        finally
        {
            registry.Dispose();
        }
        Dump();
    }

    public override bool IsCompatibleWith(PackageNode driver)
    {
        return true;
    }
}
