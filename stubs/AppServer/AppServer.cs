// Stand-in for the application server behind ServiceReference.IKNmEthexWCF, which is not rebuilt:
// it hosts the contract over net.tcp, keeps one login per session and answers every call from the
// values it received, so that KNmEthex can be run and tested here.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KNmEthexBD.ServiceReference;

namespace AppServer
{
    // Mono sends a FaultException thrown here as a generic internal error unless details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmEthexWCF
    {
        /// <summary>One line per call received, in order.</summary>
        public static readonly List<string> Llamadas = new List<string>();

        /// <summary>The operation after which the session's connection is dropped before the reply.</summary>
        public static string CortarTras;

        string usuario;
        readonly List<object> proveedores = new List<object>();

        public static ServiceHost Abrir(int puerto, string nombre)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKNmEthexWCF), new NetTcpBinding(SecurityMode.None), string.Format("net.tcp://localhost:{0}/{1}", puerto, nombre));
            KactusDiscovery.TiposConocidos.Aplicar(endpoint.Contract);
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string nombre = args.Length > 1 ? args[1] : "KNmEthexWCF";
            Abrir(puerto, nombre);
            Console.WriteLine("AppServer escuchando en net.tcp://localhost:{0}/{1}", puerto, nombre);
            Thread.Sleep(Timeout.Infinite);
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo != null ? "{" + string.Join(", ", arreglo.Select(Texto)) + "}" : valor == null ? "null" : valor.ToString();
        }

        /// <summary>Records the call and, but for ProgramLogin, requires a logged-in session.</summary>
        void Recibir(string operacion, params object[] argumentos)
        {
            string linea = operacion + " " + string.Join(", ", argumentos.Select(Texto));
            lock (Llamadas) Llamadas.Add(linea);
            Console.WriteLine(linea);
            if (operacion != "ProgramLogin" && usuario == null)
                throw new FaultException("No hay sesión: llame primero a ProgramLogin");
            if (operacion == CortarTras)
            {
                CortarTras = null;
                OperationContext.Current.Channel.Abort();
            }
        }

        object Proveedor(string operacion, string ProviderName, params object[] argumentos)
        {
            object[] entradas = new object[] { ProviderName }.Concat(argumentos).ToArray();
            Recibir(operacion, entradas);
            if (!proveedores.Contains(ProviderName)) proveedores.Add(ProviderName);
            return entradas;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Proveedor("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Proveedor("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return new object[] { ProviderName, CommandText }.Concat(Params).ToArray();
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Proveedor("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Recibir("AS_GetProviderNames");
            return proveedores.ToArray();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Proveedor("AS_GetParams", ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Proveedor("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Proveedor("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            if (pDataIN == null || pDataIN.Length < 2 || string.IsNullOrEmpty(pDataIN[0] as string) || string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pStError = "Falta el usuario o la clave";
                return 1;
            }
            usuario = (string)pDataIN[0];
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Recibir("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Recibir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Recibir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Recibir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = new object[] { pArrPrograma, pStParams, pStTipUsua, pStCodUsua };
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Recibir("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Recibir("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Recibir("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return pDataIN.Length;
        }
    }
}
