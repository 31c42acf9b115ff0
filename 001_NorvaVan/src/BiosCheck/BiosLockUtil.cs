/*
 * Decides whether the program may run on this machine by querying WMI's Win32_BaseBoard and
 * accepting any board whose Product value matches one of three product names.
 */
using System.Windows;
using System.Management;
using System;
using NorvaVanUtilities;
using log4net;

namespace BiosCheck{
    public class BiosLockUtil{
        public static bool isValidMachineToRun()
        {           
            ManagementObjectSearcher mosProduct = new ManagementObjectSearcher("Select * from Win32_BaseBoard");
            // The || stops at the first match, and each isValidProduct call runs the query again
            // through Get().
            return isValidProduct(mosProduct, "Product", "wolfmo") || isValidProduct(mosProduct, "Product", "lindiahmo")
                || isValidProduct(mosProduct, "Product", "lindiahzworkmo");

        }
        
        private static bool isValidProduct(ManagementObjectSearcher mos, string propertyName, string sProductName)
        {           

            foreach (ManagementObject managementObject in mos.Get())
            {
                string propertyValue = managementObject[propertyName].ToString().Replace("_", string.Empty).ToLower();
                if (propertyValue.EndsWith("16"))
                {
                    // Example: the board value "XYZ_AB16" becomes "xyzab16", so the expected
                    // "xyzab" becomes "xyzab16" and matches. Values without that suffix must match
                    // exactly.
                    sProductName += "16";
                }
                if (propertyValue.Equals(sProductName))
                {
                    return true;
                }
            }
            return false;
        }

        
    }
}
