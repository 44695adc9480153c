using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Runtime.Serialization;

namespace KactusDiscovery
{
    /// <summary>
    /// Opens a channel to the service named servicio on the server servidor (host:port) over net.tcp,
    /// which gives the session that the contract requires.
    /// </summary>
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string servidor, string servicio)
        {
            ChannelFactory<T> factory = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), new EndpointAddress(string.Format("net.tcp://{0}/{1}", servidor, servicio)));
            TiposConocidos.Aplicar(factory.Endpoint.Contract);
            Channel = factory.CreateChannel();
        }
    }

    public static class TiposConocidos
    {
        /// <summary>
        /// Mono's WCF ignores [ServiceKnownType] on synchronous operations, so a variant array
        /// (object[]) inside an object parameter or result would not serialize; each operation's
        /// serializer is given object[] as a known type here instead.
        /// </summary>
        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new ConArreglos(operacion));
            }
        }

        class ConArreglos : DataContractSerializerOperationBehavior
        {
            public ConArreglos(OperationDescription operacion) : base(operacion) { }

            public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
            {
                List<Type> tipos = new List<Type>(knownTypes) { typeof(object[]) };
                return base.CreateSerializer(type, name, ns, tipos);
            }
        }
    }
}
