/*
 * Caches the latest ProcessValue for one address and name, together with a reference count and two
 * caller-managed flags. Values arrive either from a MobileMessage event carrying "NewValue" or
 * through direct UpdateValue calls. The event handler and the reference-count methods lock on the
 * instance itself.
 */
using System;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.Types;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;

namespace Oblafen.Platform.OPC.PlatformOPCConnector
{
	public class PropertyValueChangeObject
	{
        string _address;
        string _name;
        /// <summary>
        /// Starts as value 0 with Bad quality, stamped in UTC at construction, until the first real
        /// update arrives.
        /// </summary>
        ProcessValue _currentValue;

        int _refCount;
        /// <summary>
        /// Both flags are only stored and returned here. Their meaning is given by the callers that
        /// set them.
        /// </summary>
        bool _firstTimeRead = true;
        bool _hasConnection = true;

        /// <param name="address"></param>
        /// <param name="name"></param>
        public PropertyValueChangeObject(string address, string name)
        {
            _address = address;
            _name = name;
            _currentValue = new ProcessValue(0, PlatformQuality.Bad, DateTime.UtcNow);
        }

        /// <param name="eventMessage"></param>
        public void PropertyChange_EventOccurred(MobileMessage eventMessage)
        {
            lock (this)
            {
                if (eventMessage == null)
                {
                    return;
                }

                // The as-cast leaves null in the cache when the message value is not a
                // ProcessValue.
                _currentValue = eventMessage.GetPropertyValue("NewValue") as ProcessValue;
            }
        }


        public string Address
        {
            get { return _address; }
        }

        public string Name
        {
            get { return _name; }
        }

        public ProcessValue CurrentValue
        {
            get
            {
                return _currentValue;
            }
        }

        public bool FirstTimeRead
        {
            get { return _firstTimeRead; }
            set { _firstTimeRead = value; }
        }

        public bool HasConnection
        {
            get { return _hasConnection; }
            set { _hasConnection = value; }
        }


        /// <param name="newValue"></param>
        public void UpdateValue(ProcessValue newValue)
        {
            _currentValue = newValue;
        }

        /// <param name="newValue"></param>
        /// <param name="timestamp"></param>
        /// <param name="quality"></param>
        public void UpdateValue(object newValue, DateTime timestamp, PlatformQuality quality)
        {
            // Note that the ProcessValue constructor takes quality before timestamp, the reverse
            // of this method's parameter order.
            UpdateValue(new ProcessValue(newValue, quality, timestamp));
        }

        /// <returns></returns>
        public int AddReference()
        {
            int retVal;

            lock (this)
            {
                // Post-increment returns the count before adding, so the first call returns 0
                // while the count becomes 1.
                retVal = _refCount++;
            }

            return retVal;
        }

        /// <returns></returns>
        public int Release()
        {
            int retVal;

            lock (this)
            {
                // The count never goes below zero. Extra calls keep returning 0, and the value
                // returned is the count after the decrement.
                if (_refCount > 0)
                {
                    _refCount--;
                }

                retVal = _refCount;
            }

            return retVal;
        }
	}
}
