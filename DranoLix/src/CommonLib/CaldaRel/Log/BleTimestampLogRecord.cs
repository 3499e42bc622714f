/*
 * Writes BLE progress states to the Android debug log with tick and clock timestamps. It also
 * records the ticks at two service-discovery states, so their difference gives the discovery time.
 */
using System;
using Android.Util;

namespace CommonLib.CaldaRel.Log
{
    /// <summary>
    /// Logs the BLE steps with a timestamp and keeps the ticks around service discovery, which
    /// BLEWrapper uses to size its write timeout.
    /// </summary>
    public class BleTimestampLogRecord
    {
        public enum BleProcessLogStates
        {
            START_SCAN,
            STOP_SCAN_1,
            STOP_SCAN_2,
            CONNECT_GATT,
            CONNECT_SUCCESS,
            START_DISCOVER_SERVICE,
            DISCOVER_SERVICE_START,
            DISCOVER_SUPPORTED_SERVICE_START_BROADCAST_SERVICES_DISCOVERED,
            DISCOVER_SUPPORTED_SERVICE_ALREADY_BROADCAST_SERVICES_DISCOVERED,
            DISCONNECT_GATT_1,
            DISCONNECT_GATT_4,
            DISCONNECT_GARBAGE_COLLECTION,
        }

        /// <summary>
        /// These are DateTime ticks in 100 ns units. Each stays 0 until its state is logged, and a
        /// later log of the same state overwrites it.
        /// </summary>
        public long StartDiscoverServiceTicks;
        public long StopDiscoverServiceTicks;

        public void PrintDebugWithTimestamp(BleProcessLogStates state)
        {
            // Only DISCOVER_SERVICE_START and
            // DISCOVER_SUPPORTED_SERVICE_ALREADY_BROADCAST_SERVICES_DISCOVERED set ticks; every
            // state is logged by its enum name.
            if (state == BleProcessLogStates.DISCOVER_SERVICE_START)
            {
                StartDiscoverServiceTicks = DateTime.Now.Ticks;
            }
            else if (state == BleProcessLogStates.DISCOVER_SUPPORTED_SERVICE_ALREADY_BROADCAST_SERVICES_DISCOVERED)
            {
                StopDiscoverServiceTicks = DateTime.Now.Ticks;
            }
            PrintDebugWithTimestamp(state.ToString());
        }

        public void PrintDebugWithTimestamp(string message)
        {
            DateTime now = DateTime.Now;
            // Logged under the tag BleTimestampLogRecord as message, ticks, then local time to the
            // microsecond.
            Android.Util.Log.Debug("BleTimestampLogRecord", string.Format("{0} - {1} - {2}", message, now.Ticks, now.ToString("yyyy-MM-dd HH:mm:ss.ffffff")));
        }
    }
}
