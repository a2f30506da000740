// Part of the platform stand-in (Oblafen.Platform.Core.Server.ServerTypes): lets the contracts' known types reach WCF's serializers under Mono.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel.Description;
using System.Xml;

namespace Oblafen.Platform.Core.Server.ServerTypes
{
    /// <summary>
    /// Mono hands the known types of a contract ([ServiceKnownType]) to the serializer of a synchronous operation only
    /// through a DataContractSerializerOperationBehavior, and adds none by itself; so IResponse replies fail there.
    /// Hosts and clients of the platform give each operation one that does.
    /// </summary>
    internal static class OperationKnownTypes
    {
        internal static void Apply(ContractDescription contract)
        {
            foreach (var operation in contract.Operations)
            {
                if (operation.Behaviors.Find<DataContractSerializerOperationBehavior>() == null)
                    operation.Behaviors.Add(new Behavior(operation));
            }
        }

        class Behavior : DataContractSerializerOperationBehavior
        {
            readonly OperationDescription _operation;

            internal Behavior(OperationDescription operation) : base(operation)
            {
                _operation = operation;
            }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, withOperations(knownTypes));
            }

            public override XmlObjectSerializer CreateSerializer(Type type, XmlDictionaryString name, XmlDictionaryString ns, IList<Type> knownTypes)
            {
                return base.CreateSerializer(type, name, ns, withOperations(knownTypes));
            }

            IList<Type> withOperations(IList<Type> knownTypes)
            {
                return (knownTypes ?? new Type[0]).Concat(_operation.KnownTypes).Distinct().ToList();
            }
        }
    }
}
