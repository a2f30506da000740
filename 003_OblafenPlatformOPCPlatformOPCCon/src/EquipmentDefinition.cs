/*
 * Models one node in a tree of equipment definitions. Each node holds a name, several naming
 * strings and an LDAP address that callers set, an ordered list of property names, and child nodes
 * stored in a SortedList keyed by child name. Children and properties are added one at a time and
 * counted in separate fields, and the index-based getters use those counts as their bounds. A
 * property's full name joins the qualified name and the property name with a colon.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Oblafen.Platform.OPC.PlatformOPCConnector
{
    public class EquipmentDefinition
    {
        protected int numberofProperties;
        protected int numberofChildern;
        protected string name = String.Empty;
        /// <summary>
        /// The SortedList orders children by their Name key, so lookups by index follow that key
        /// order rather than insertion order.
        /// </summary>
        protected SortedList _childEquipmentDefinition = new SortedList();
        protected ArrayList _propertyNames = new ArrayList();
        protected string _FullName = String.Empty;
        protected string _QualifiedName = String.Empty;
        protected string _QualifiedParentName = String.Empty;
        protected string _ParentName = String.Empty;
        protected string _LDAPAddress = String.Empty;

        public EquipmentDefinition()
        {
            numberofProperties = 0;
            numberofChildern = 0;
        }

        public bool AddChildEquipDef(EquipmentDefinition NewChild)
        {
            // The child's Name is read once here as its key, so renaming the child later does not
            // re-key the entry. SortedList.Add throws on a duplicate or null key, and then the
            // count is not incremented.
            _childEquipmentDefinition.Add(NewChild.Name, NewChild);
            numberofChildern++;
            return true;
        }
        public bool AddProperty(string PropertyName)
        {
            _propertyNames.Add(PropertyName);
            numberofProperties++;
            return true;
        }
        public int NumberOfChildren
        {
            get
            {
                return numberofChildern;
            }
        }
        public int NumberOfProperties
        {
            get
            {
                return numberofProperties;
            }
        }
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
        public string LDAPAddress
        {
            get
            {
                return _LDAPAddress;
            }
            set
            {
                _LDAPAddress = value;
            }
        }
        public string FullName
        {
            get
            {
                return _FullName;
            }
            set
            {
                _FullName = value;
            }
        }
        public string ParentName
        {
            get
            {
                return _ParentName;
            }
            set
            {
                _ParentName = value;
            }
        }
        public string QualifiedName
        {
            get
            {
                return _QualifiedName;
            }
            set
            {
                _QualifiedName = value;
            }
        }
        public string QualifiedParentName
        {
            get
            {
                return _QualifiedParentName;
            }
            set
            {
                _QualifiedParentName = value;
            }
        }
        public string GetPropertyName (int PropertyNumber )
        {
            // An out-of-range index returns the text "Not Found" instead of throwing; with two
            // properties, index 2 or -1 returns it.
            if (PropertyNumber >= numberofProperties || PropertyNumber < 0)
            {
                return "Not Found";
            }
            return (string)_propertyNames[PropertyNumber];
        }
        public string GetPropertyFullName( int PropertyNumber ) 
        {
            // This overload does not check the index, so the ArrayList's own range check applies.
            // For example, QualifiedName "A.B" and property "Temp" give "A.B:Temp".
            return _QualifiedName + ":" + _propertyNames[PropertyNumber];
        }
        public string GetPropertyFullName ( string propertyName )
        {
            return _QualifiedName + ":" + propertyName;
        }
        public EquipmentDefinition GetChildDefinition(int ChildNumber)
        {
            // An out-of-range index returns null, and a valid index follows the sorted key order.
            if (ChildNumber >= numberofChildern || ChildNumber < 0)
            {
                return null;
            }
            return (EquipmentDefinition)_childEquipmentDefinition.GetByIndex(ChildNumber);
        }
        public EquipmentDefinition GetChildDefinition(string childName)
        {
            // The scan compares each child's current Name with case-sensitive ordinal equality, so
            // it can find a child renamed after it was added, which a key lookup would not.
            for (int i = 0; i < _childEquipmentDefinition.Count; i++)
            {
                EquipmentDefinition child = (EquipmentDefinition)_childEquipmentDefinition.GetByIndex(i);
                if (child.Name == childName)
                {
                    return child;
                }
            }
            return null;
        }

    }
}
