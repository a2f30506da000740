/*
 * Parses an address string of the form "instance.path:Class.Property" or
 * "instance.path:Class.Property:index" into its pieces. The constructor first has SplitNameParts
 * cut the string at its single colons into two or three parts. It then splits the instance part
 * and the property part on dots. Any malformed input raises the nested PropertyAddressException.
 * The parsed values are read back only through the get-only properties.
 */
using System;

namespace Oblafen.Platform.OPC.PlatformOPCConnector
{
	internal class PropertyAddress
	{
        public class PropertyAddressException : System.Exception
        {
            public PropertyAddressException(string message)
                : base(message)
            {
            }
        }

        /// <summary>
        /// The instance part split on every dot, so "Line1.Pump2" becomes {"Line1", "Pump2"}.
        /// </summary>
        string[] _equipmentInstanceElements;

        /// <summary>
        /// Stays null when the property part has no dot, which is what HasClass and
        /// FullPropertyName test.
        /// </summary>
        string _className;

        string _propertyName;
        /// <summary>
        /// Set only when the address has a third colon-separated part, so IsArray is true exactly
        /// when an index was given.
        /// </summary>
        int? _columnIndex = null;

        /// <returns></returns>
        public string[] EquipmentInstanceElements
        {
            get
            {
                return _equipmentInstanceElements;
            }
        }

        /// <returns></returns>
        public string ClassName
        {
            get
            {
                return _className;
            }
        }

        /// <returns></returns>
        public bool HasClass
        {
            get
            {
                return _className != null;
            }
        }

        /// <returns></returns>
        public string PropertyName
        {
            get
            {
                return _propertyName;
            }
        }

        /// <returns></returns>
        public int? ColumnIndex
        {
            get 
            {
                return _columnIndex;
            }
        }

        /// <returns></returns>
        public bool IsArray
        {
            get 
            {
                return _columnIndex != null;
            }
        }

        /// <returns></returns>
        public string FullPropertyName
        {
            get
            {
                if (_className != null)
                {
                    // This rejoins the class and property with a dot, e.g. "Motor" and "Speed"
                    // give "Motor.Speed".
                    return _className + "." + _propertyName;
                }
                else
                {
                    return _propertyName;
                }
            }
        }

        /// <summary>
        /// Worked example: "Line1.Pump2:Motor.Speed:4" gives elements {"Line1", "Pump2"}, class
        /// "Motor", property "Speed" and column 4.
        /// </summary>
        public PropertyAddress(string address)
		{
            string[] parts = this.SplitNameParts(address);
            
            _equipmentInstanceElements = parts[0].Split(".".ToCharArray());

            string[] classParts = parts[1].Split(".".ToCharArray());

            // One to three dot parts are accepted. With three parts, the first two become class
            // and property, and the third is not stored.
            if ((classParts.Length > 3) || (classParts.Length == 0))
            {
                throw new PropertyAddressException("Naming Error: wrong number of property name parts");
            }
            else if (classParts.Length >= 2)
            {
                _className = classParts[0];
                _propertyName = classParts[1];
            }
            else
            {
                _propertyName = classParts[0];
            }

            if (parts.Length == 3)
            {
                // Any conversion failure, such as non-digits or a value beyond Int32, is rethrown
                // as a PropertyAddressException.
                try
                {
                    _columnIndex = Convert.ToInt32(parts[2]);
                }
                catch
                {
                    throw new PropertyAddressException("Naming Error: incorrect array index format");
                }

            }

		}

        /// <param name="address"></param>
        /// <returns></returns>
        string[] SplitNameParts(string address)
        {
            // Each index stays at -1 until a matching single colon is found. The later checks rely
            // on that sentinel.
            int firstDelimiterIndex = -1;
            int secondDelimiterIndex = -1;


            for (int i = 0; i < address.Length; i++)
            {
                if (address[i] == ':')
                {
                    // A colon as the very last character leaves nothing after it and is rejected
                    // at once.
                    if (i + 1 == address.Length)
                    {
                        throw new PropertyAddressException("Naming error: nothing follows the last delimiter");
                    }
                    // A doubled colon is stepped over as a pair and never counts as a delimiter.
                    // Both characters stay in the resulting substring unchanged.
                    if (address[i + 1] == ':')
                    {
                        i = i + 1;
                    }
                    else
                    {
                        if (firstDelimiterIndex < 0)
                        {
                            firstDelimiterIndex = i;
                        }
                        else if (secondDelimiterIndex < 0)
                        {
                            secondDelimiterIndex = i;
                        }
                        else
                        {
                            // A third single colon means more than three parts, which no address
                            // form allows.
                            throw new PropertyAddressException("Naming error: too many name parts");
                        }
                    }
                }
            }

            // At least one single colon is required to separate the instance from the property.
            if (firstDelimiterIndex < 0)
            {
                throw new PropertyAddressException("Naming error: instance/property delimiter not found");
            }

            string[] parts;

            if (secondDelimiterIndex < 0)
            { 
                //address:property

                parts = new string[2];

                parts[0] = address.Substring(0, firstDelimiterIndex);
                parts[1] = address.Substring(firstDelimiterIndex + 1);
            }
            else
            {
                //address:property:number

                parts = new string[3];

                parts[0] = address.Substring(0, firstDelimiterIndex);
                // The middle part's length is the gap between the two delimiters, excluding both
                // colons.
                parts[1] = address.Substring(firstDelimiterIndex + 1, secondDelimiterIndex - firstDelimiterIndex - 1);
                parts[2] = address.Substring(secondDelimiterIndex + 1);
            }
 

            return parts;
        }
	}
}
