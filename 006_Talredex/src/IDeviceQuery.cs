/*
 * Declares an internal device state lookup: one device by id synchronously, or all asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Talredex
{
    internal interface IDeviceQuery
    {
        DeviceState GetDevice(Guid deviceId);
        Task<IEnumerable<DeviceState>> GetAll();
    }
}
