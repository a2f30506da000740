/*
 * Holds descriptive data about one property as plain settable fields: its addresses, names,
 * writability, interface type and array column. No checks or derivations are made, so callers must
 * keep related values consistent themselves.
 */
using System;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.OPC.PlatformOPCConnector
{
	public class PropertyDefinition
	{
		public void PropertyDefiniton()
		{
		}

		protected string _LDAPAddress			= null;
		protected string _PropertyLDAPAddress	= null;
		protected string _Name					= null;
		protected string _FullName				= null;
		protected bool   _IsWriteable			= false;
		/// <summary>
		/// IsArray and ArrayColumn are stored separately and are not tied together here, unlike
		/// PropertyAddress, where IsArray follows from the index.
		/// </summary>
		protected bool _isArray = false;
		protected int? _arrayColumn = null;
		protected SysInterfaceType _Type;

		public string LDAPAddress {
			get { return _LDAPAddress; }
			set { _LDAPAddress = value; }
		}

		public string PropertyLDAPAddress {
			get { return _PropertyLDAPAddress; }
			set { _PropertyLDAPAddress = value; }
		}
		
		public string Name {
			get { return _Name; }
			set { _Name = value; }
		}

		public string FullName {
			get { return _FullName; }
			set { _FullName = value; }
		}

		public bool IsWriteable {
			get { return _IsWriteable; }
			set { _IsWriteable = value; }
		}

		public SysInterfaceType Type {
			get { return _Type; }
			set { _Type = value; }
		}

		public bool IsArray
		{
			get { return _isArray; }
			set { _isArray = value; }
		}

		public int? ArrayColumn
		{
			get { return _arrayColumn; }
			set { _arrayColumn = value; }
		}
	}
}
