/*
 * Holds the script functions of one device in an ordered map keyed by name, along with the
 * device's name, its detection string and the prefix that its functions use in their full names.
 * AddFunction creates each function once and links it back to this device.
 */
using Valdera.Kernel.Collections;
using Valdera.Kernel.Core;

namespace Valdaza.Kernel.Core.Script
{
	public sealed class ScriptDevice
	{
		private VallaraOrderedMap.Builder _functions;
		private VallaraOrderedMap.Builder _events;

		private ScriptManager _scriptManager;
		private string _deviceName;
		private string _functionPrefix;
		private string _deviceDetection;


		public ScriptDevice(
			ScriptManager scriptManager,
			string deviceName,
			string functionPrefix,
			string deviceDetect,
			bool clientSideDetection)
		{
			VallaraMap.Domain domain = VallaraMap.MakeDomain(VallaraString.DefaultDomain, VallaraString.DefaultDomain, true);
			_functions = new VallaraOrderedMap.Builder(domain);
			_events = new VallaraOrderedMap.Builder(domain);
			_scriptManager = scriptManager;
			_functionPrefix = functionPrefix;
			_deviceName = deviceName;
			_deviceDetection = deviceDetect;
		}


		public ScriptFunction GetFunction(string name)
		{
			return (ScriptFunction)_functions.Lookup(name);
		}


		public ScriptFunction AddFunction(string name)
		{
			// Looking up before adding makes this idempotent: a repeated name returns the existing
			// function unchanged, so callers can keep appending contents to it.
			ScriptFunction sf = GetFunction(name);
			if (sf == null)
			{
				sf = new ScriptFunction(
					name);
				// Linking the device makes the function's FullName use this device's
				// FunctionPrefix instead of the common browser form.
				sf.Device = this;
				_functions.Add(name, sf);
			}
			return sf;
		}


		public VallaraOrderedMap.Builder Functions => _functions;

		public string FunctionPrefix => _functionPrefix;

		public string DeviceName => _deviceName;

		public string DeviceDetection => _deviceDetection;


		public void SetFunctionPrefix(string functionPrefix)
		{
			_functionPrefix = functionPrefix;
		}


		public void SetDeviceName(string deviceName)
		{
			_deviceName = deviceName;
		}


		public void SetDeviceDetection(string deviceDetection)
		{
			_deviceDetection = deviceDetection;
		}
	}
}
