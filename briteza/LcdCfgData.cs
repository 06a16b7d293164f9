/*
 * Holds the devices from one parse of the configuration file, keyed by ProductID read as
 * hexadecimal; the getter returns null for an unknown id.
 */
using System;
using System.Collections.Generic;

namespace briteza
{
  public class LcdCfgData
  {
    protected Dictionary<int, LcdCfg.DeviceData> m_devices = new Dictionary<int, LcdCfg.DeviceData>();

    public LcdCfgData()
    { }

    public LcdCfg.DeviceData this[int pid]
    {
      get
      {
        LcdCfg.DeviceData data;
        m_devices.TryGetValue(pid, out data);
        return data;
      }
      set
      {
        m_devices[pid] = value;
      }
    }

    public int Count
    {
      get
      {
        return m_devices.Count;
      }
    }

    public int HashCode
    {
      get
      {
        // Depends on which dictionary instance this is, not on its entries.
        return m_devices.GetHashCode();
      }
    }
  }

}
