/*
 * Defines the JSON shapes used for pairing and the DeviceManager that keeps the in-memory list of
 * paired devices. Every public async method on DeviceManager takes one semaphore, then calls an
 * Internal* helper that assumes the lock is already held and never takes it again. SyncDeviceList
 * reconciles the stored list with a fresh list of devices and reports what was added and removed.
 * The Android and Apple counts classify devices by substrings of device_type. getGlide builds a
 * standalone entry for this machine that is separate from the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.Threading;

namespace NorvaVan.Utilities
{
    /// <summary>
    /// Opt-in serialization: only members marked [JsonProperty] are read or written, so a new
    /// property without the attribute stays out of the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PairInfo
    {
        [JsonProperty]
        public String pairing_code { get; set; }
        [JsonProperty]
        public String friendly_name { get; set; }        
        [JsonProperty]
        public String device_type { get; set; }
        [JsonProperty]
        public String mac_address { get; set; }
        [JsonProperty]
        public String user_id { get; set; }
        [JsonProperty]
        public String pipe { get; set; }
        [JsonProperty]
        public bool pair_mode { get; set; }
        [JsonProperty]
        public String sandbox_location { get; set; }
        [JsonProperty]
        public PairCall type { get; set; }

        public PairInfo()
        {
        }
    }

    [JsonObject(MemberSerialization.OptIn)]
    public class PairedInfos
    {
        [JsonProperty]
        public List<PairedInfo> pairedInfos;
        public PairedInfos() { }
    }

    public class PairedInfo
    {
        [JsonProperty]
        public String friendly_name { get; set; }
        [JsonProperty]
        public String device_type { get; set; }
        [JsonProperty]
        public String device_id { get; set; }

        public PairedInfo()
        {            
        }
    }

    public class PairCode
    {
        [JsonProperty]
        public String code { get; set; }
    }

    public class PairKey
    {
        [JsonProperty]
        public String publicKey { get; set; }
    }

    public class PairResponse
    {
        [JsonProperty]
        public String device_id { get; set; }
        /// <summary>
        /// This property has no [JsonProperty], but the class is not opt-in, so Json.NET still maps
        /// authorization by its name.
        /// </summary>
        public String authorization { get; set; }
    }


    

    public class DeviceManager
    {
        /// <summary>
        /// Kept in insertion order, and InternalAddDevice keeps device_id unique within it. Read or
        /// change it only while holding mLock.
        /// </summary>
        private List<PairedInfo> devices = new List<PairedInfo>();
        /// <summary>
        /// A count-1 semaphore used as an async lock. It is not reentrant: a public method that
        /// awaited another public method while holding it would wait forever, which is why the
        /// helpers are split out.
        /// </summary>
        SemaphoreSlim mLock = new SemaphoreSlim(1);
        /// <summary>
        /// Checks whether the device id passed in is exist or not
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns>True if exist</returns>
        public async Task<bool> HasDevice(string deviceId)
        {
            bool hasDevice = false;
            try
            {
                await mLock.WaitAsync();
                hasDevice = InternalHasDevice(deviceId);
            }
            finally
            {
                mLock.Release();
            }
            return hasDevice;
        }

        /// <summary>
        /// Caller must hold mLock. Ids are compared ordinally, and a null deviceId matches a device
        /// whose device_id is null.
        /// </summary>
        private bool InternalHasDevice(string deviceId)
        {
            foreach (PairedInfo pairedInfo in this.devices)
            {
                if (pairedInfo.device_id == deviceId)
                {                    
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike the instance overload, this one removes the first match from the caller's list,
        /// so the list must be writable; an array throws NotSupportedException. SyncDeviceList
        /// relies on this to strip already-known devices from the incoming list.
        /// </summary>
        private static bool InternalHasDevice(IList<PairedInfo> list, string deviceId)
        { 
            foreach (PairedInfo pairedInfo in list)
            {
                if (pairedInfo.device_id == deviceId)
                {
                    // Remove here
                    list.Remove(pairedInfo);

                    // Returning right after Remove keeps the foreach from advancing over a changed
                    // List, which would throw InvalidOperationException.
                    return true;
                }
            }
            return false;
        }

       
        /// <summary>
        /// Get a device with the passed in id
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public async Task<PairedInfo> GetDevice(string deviceId)
        {
            try
            {
                await mLock.WaitAsync();

                foreach (PairedInfo pairedInfo in this.devices)
                {
                    if (String.Equals(pairedInfo.device_id, deviceId))
                    {
                        // Returning inside try still runs finally, so the lock is released. The
                        // stored object itself is returned, so any change a caller makes to it
                        // reaches the managed list outside the lock.
                        return pairedInfo;
                    }
                }
            }
            finally
            {
                mLock.Release();
            }
            return null;
        }

        private PairedInfo InternalGetDevice(string deviceId)
        {
            foreach (PairedInfo pairedInfo in this.devices)
            {
                if (String.Equals(pairedInfo.device_id, deviceId))
                {
                    return pairedInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Delete the passed in device, based on the device id
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public async Task<bool> DeleteDevice(string deviceId)
        {
            bool success = false;
            try
            {
                await mLock.WaitAsync();
                success = InternalDeleteDevice(deviceId);
            }
            finally
            {
                mLock.Release();
            }
            return success;
        }

        private bool InternalDeleteDevice(string deviceId)
        {
            PairedInfo deviceToFind = InternalGetDevice(deviceId);

            if (deviceToFind == null)
            {
                return false;
            }

            // deviceToFind came from this list and PairedInfo does not override Equals, so Remove
            // matches it by reference and returns true.
            return devices.Remove(deviceToFind);
        }

        /// <summary>
        /// Adds the device
        /// </summary>
        /// <param name="deviceToAdd"></param>
        /// <returns></returns>
        public async Task<bool> AddDevice(PairedInfo deviceToAdd)
        {
            bool wasAdded = false;
            try
            {
                await mLock.WaitAsync();
                wasAdded = InternalAddDevice(deviceToAdd);
            }
            finally
            {
                mLock.Release();
            }
            return wasAdded;
        }

        private bool InternalAddDevice(PairedInfo deviceToAdd)
        {
            // A device whose id is already present is rejected and the stored object is kept, so a
            // newer friendly_name or device_type for the same id is not applied. A null
            // deviceToAdd throws NullReferenceException.
            if (InternalGetDevice(deviceToAdd.device_id) == null)
            {
                devices.Add(deviceToAdd);
                return true;
            }
            return false;
        }
        

        // Return things added and removed
        public async Task<DiffDeviceList> SyncDeviceList(IList<PairedInfo> listToDiff)
        {
            DiffDeviceList diffDevicesList = new DiffDeviceList(null, null);
            try
            {
                await mLock.WaitAsync();
                diffDevicesList = InternalSyncDeviceList(listToDiff);
            }
            finally
            {
                mLock.Release();
            }
            return diffDevicesList;
        }

        /// <summary>
        /// Caller must hold mLock. Worked: devices {A, B}, listToDiff {B, C}. The first loop finds
        /// B in listToDiff and removes it there, leaving {C}; A is not found, so it goes to
        /// difference. A is then deleted and reported as removed, and the last loop adds C. Result:
        /// devices {B, C}, added {C}, removed {A}, and the caller's list now holds only {C}. B
        /// keeps its old object.
        /// </summary>
        private DiffDeviceList InternalSyncDeviceList(IList<PairedInfo> listToDiff)
        {
            // These 2 are used for return purposes
            List<PairedInfo> addedList = new List<PairedInfo>();
            List<PairedInfo> removedList = new List<PairedInfo>();

            List<PairedInfo> difference = new List<PairedInfo>();

            foreach(PairedInfo pairedInfo in this.devices)
            {
                bool differs = InternalHasDevice(listToDiff, pairedInfo.device_id);

                if (!differs)
                {
                    difference.Add(pairedInfo);
                }
            }

            // Deleting happens in a second loop because removing from devices while the first
            // foreach walks it would throw.
            foreach (PairedInfo device in difference)
            {
                InternalDeleteDevice(device.device_id);
                removedList.Add(device);
            }


            // After the first loop, listToDiff has lost one entry for each known id.
            // InternalAddDevice still rejects any id already present, so an id repeated in the
            // input is added only once.
            foreach (PairedInfo pair in listToDiff)
            {
                // If was actually added (not previously in device list)
                if (InternalAddDevice(pair))
                {
                    // Add here
                    addedList.Add(pair);
                }
            }

            return new DiffDeviceList(addedList, removedList);
        }

        /// <summary>
        /// Get the count of all android types
        /// </summary>
        /// <returns></returns>
        public async Task<Int32> GetAndroidTypeCount()
        {
            Int32 count = 0;
            try
            {
                await mLock.WaitAsync();
                count = InternalGetAndroidTypeCount();
            }
            finally
            {
                mLock.Release();
            }
            return count;
        }

        private Int32 InternalGetAndroidTypeCount()
        {
            Int32 count = 0;
            foreach (PairedInfo device in this.devices)
            {
                if (IsAndroidType(device))
                {
                    count++;
                }
            }

            return count;            
        }

        /// <summary>
        /// The result of SyncDeviceList, holding the devices newly added and those dropped. A
        /// default instance has both lists null.
        /// </summary>
        public struct DiffDeviceList
        {
            public List<PairedInfo> added;
            public List<PairedInfo> removed;
            public DiffDeviceList(List<PairedInfo> added, List<PairedInfo> removed)
            {
                this.added = added;
                this.removed = removed;
            }
        };



        /// <summary>
        /// Check whether the device in the param is an android device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool IsAndroidType(PairedInfo device)
        {
            return IsAndroidType(device.device_type);
        }


        /// <summary>
        /// Check whether the device in the param is an android device
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsAndroidType(String type)
        {
            // Case-sensitive substring match, so any type containing "android" counts, for example
            // "android_tablet". A null type throws NullReferenceException.
            if (type.Contains("android")) return true;
            return false;
        }

        /// <summary>
        /// Get the count of all Apple type
        /// </summary>
        /// <returns></returns>
        public async Task<Int32> GetAppleTypeCount()
        {
            Int32 count = 0;
            try
            {
                await mLock.WaitAsync();
                count = InternalGetAppleTypeCount();
            }
            finally
            {
                mLock.Release();
            }
            return count;
        }

        private Int32 InternalGetAppleTypeCount()
        {
            Int32 count = 0;
            foreach (PairedInfo device in this.devices)
            {
                if (IsAppleType(device))
                {
                    count++;
                }
            }

            return count;
        }

        /// <summary>
        /// Check whether the device in the param is an apple device
        /// </summary>
        /// <param name="device"></param>
        /// <returns></returns>
        public static bool IsAppleType(PairedInfo device)
        {
            return IsAppleType(device.device_type);
        }

        /// <summary>
        /// Check whether the device in the param is an apple device
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static bool IsAppleType(String type)
        {
            // Same substring rule as IsAndroidType; a type containing both "ios" and "android"
            // would count in both totals.
            if (type.Contains("ios")) return true;
            return false;
        }

        /// <summary>
        /// Builds a new entry for this machine on every call. Its id equals its name, the product
        /// name from Constants.GLIDE_NAME, and it does not touch the devices list or mLock.
        /// </summary>
        public Device getGlide()
        {
            Device glideDevice = new Device();
            glideDevice.icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://*,*,*/Icons/local_device.png", UriKind.RelativeOrAbsolute));
            // Freezing makes the bitmap read-only, so threads other than the creating one can use
            // it.
            glideDevice.icon.Freeze();

            glideDevice.name = Constants.GLIDE_NAME();
            glideDevice.id = glideDevice.name;
            glideDevice.isSource = false;
            glideDevice.showSourceInterface = System.Windows.Visibility.Visible;
            glideDevice.description = "No Devices Paired";
            glideDevice.message = "No Devices Paired";
            glideDevice.type = "local";
            glideDevice.deviceConnection = new LocalDeviceConnection();

            return glideDevice;
        }
    }
}
