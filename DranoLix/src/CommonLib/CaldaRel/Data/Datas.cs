/*
 * Simulated live-data source and a standard-value record. SimulationData produces a value that
 * walks between a minimum and a maximum by a fixed step. Each read of CurrentValue advances it,
 * either on every read or, when a positive change interval was given, only once that many
 * milliseconds have passed on its Stopwatch. StandardValueData holds an ID, optional limits and a
 * vehicle ID, with Clear and a memberwise Clone.
 */
using System;
using System.Diagnostics;
using CaldaRel.Data;

namespace CommonLib.CaldaRel.Data
{
    //add for simulation livedata, mimic the livedata value, test ech instruments
    public class SimulationData
    {
        /// <summary>
        /// Bounds of the walk; the value-setting constructors start currentValue at minValue.
        /// </summary>
        protected double minValue;
        protected double maxValue;
        /// <summary>
        /// Signed step; CurrentValue flips its sign in place, so Interval can read back negated
        /// after some reads.
        /// </summary>
        protected double interval;
        protected double currentValue;

        protected long mDataChangeIntervalTime;
        protected string mName = "";
        protected string mDescription = "";
        protected Stopwatch mTimer = new Stopwatch();

        public SimulationData()
        {
        }

        public SimulationData(string name, long dataChangeIntervalTime = 0)
        {
            mName = name;
            InitTimer(dataChangeIntervalTime);
        }

        public SimulationData(string name, double minValue, double maxValue, long dataChangeIntervalTime = 0)
        {
            mName = name;
            currentValue = minValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            InitTimer(dataChangeIntervalTime);
        }

        public SimulationData(string name, double minValue, double maxValue, double interval, long dataChangeIntervalTime = 0)
        {
            mName = name;
            currentValue = minValue;
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.interval = interval;
            InitTimer(dataChangeIntervalTime);
        }

        public string Name { get => mName; set => mName = value; }
        public string Description { get => mDescription; set => mDescription = value; }
        public double MinValue { get => minValue; set => minValue = value; }
        public double MaxValue { get => maxValue; set => maxValue = value; }
        public double Interval { get => interval; set => interval = value; }
        /// <summary>
        /// Each read changes state. With min 0, max 10, interval 5 and no timer, reads return 5,
        /// 10, 5, 0, 5, as the sign flips at 10 and again at 0.
        /// </summary>
        public virtual double CurrentValue { 
            get {
                if(interval == 0 && !mTimer.IsRunning)
                {
                    return minValue;
                }
                // Reverse only when at or past a bound and still moving outward, so a value
                // sitting on a bound moves back inward on this same read.
                if (currentValue <= minValue && interval < 0 || currentValue >= maxValue && interval > 0)
                {
                    interval *= -1;
                }
                if (mTimer.IsRunning)
                {
                    //if timer is set, should count the time pass by to update the data
                    if (mTimer.ElapsedMilliseconds > mDataChangeIntervalTime)
                    {
                        currentValue += interval;
                        mTimer.Restart();
                    }
                }
                else
                {
                    currentValue += interval;
                }
                return currentValue; 
            } 
        }

        public long DataChangeIntervalTime { get => mDataChangeIntervalTime; set => mDataChangeIntervalTime = value; }

        protected void InitTimer(long dataChangeIntervalTime)
        {
            mDataChangeIntervalTime = dataChangeIntervalTime;
            if (mDataChangeIntervalTime > 0)
            {
                //start the timer
                StartTimer();
            }
        }
        public void StartTimer()
        {
            if (mTimer.IsRunning)
            {
                mTimer.Restart();
            }
            else
            {
                mTimer.Start();
            }
        }
        public void PauseTimer()
        {
            mTimer.Stop();
        }
        /// <summary>
        /// Reset stops and zeroes the timer, while PauseTimer keeps the elapsed time; after either,
        /// CurrentValue advances on every read.
        /// </summary>
        public void StopTimer()
        {
            mTimer.Reset();
        }
    }

    public class StandardValueData : ICloneable
    {
        public uint ID;
        public float? MinValue;
        public float? MaxValue;
        public string VehicleID;

        public void Clear()
        {
            ID = 0;
            MinValue = null;
            MaxValue = null;
            VehicleID = "";
        }

        /// <summary>
        /// Shallow copy; the fields are value types, nullables and an immutable string, so the copy
        /// shares no mutable state.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
