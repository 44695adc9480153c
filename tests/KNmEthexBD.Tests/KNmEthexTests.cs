using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

namespace KNmEthexBD.Tests
{
    /// <summary>Each test drives a real KNmEthex against the stand-in server, hosted in process.</summary>
    public class KNmEthexTests : IDisposable
    {
        const string Servicio = "KNmEthexWCF";
        readonly int puerto;
        ServiceHost host;
        readonly KNmEthex cliente = new KNmEthex();

        public KNmEthexTests()
        {
            // Binding to port 0 lets the system choose a free port. The listener is stopped at
            // once so the host can take that port, and the number is kept so ReabrirServidor can
            // reopen on the same address.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = AppServer.AppServer.Abrir(puerto, Servicio);
            cliente.Set_Appserver("localhost:" + puerto, Servicio);
        }

        public void Dispose()
        {
            host.Abort();
        }

        void Login()
        {
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
        }

        void ReabrirServidor()
        {
            host.Abort();
            host = AppServer.AppServer.Abrir(puerto, Servicio);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuarioOError()
        {
            object salida;
            string error;
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out salida, out error));
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "ana", "" }, out salida, out error));
            Assert.Equal("Falta el usuario o la clave", error);
        }

        [Fact]
        public void AS_GetRecords_ConvierteParams()
        {
            Login();
            int registros;
            object dueño = null;
            object parametros = 5;
            Assert.Equal(new object[] { "P", "", 5 }, cliente.AS_GetRecords("P", -1, out registros, 0, null, ref parametros, ref dueño));
            Assert.Equal(1, registros);
            // After the call, the ref parameter holds "" instead of the 5 that was passed in.
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            // DBNull.Value travels as a single "" element.
            Assert.Equal(new object[] { "P", "sql", "" }, cliente.AS_GetRecords("P", -1, out registros, 0, "sql", ref parametros, ref dueño));
            parametros = new object[] { 1, "a" };
            Assert.Equal(new object[] { "P", "sql", 1, "a" }, cliente.AS_GetRecords("P", -1, out registros, 0, "sql", ref parametros, ref dueño));
            Assert.Equal(2, registros);
        }

        [Fact]
        public void AS_ApplyUpdates_NullEsDBNull()
        {
            Login();
            int errores;
            object dueño = null;
            // A null result from the server reaches the caller as DBNull.Value.
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("P", new object[] { 1 }, 0, out errores, ref dueño));
            // The server applies the delta and the reply is lost: it is reported, not sent again.
            AppServer.AppServer.CortarTras = "AS_ApplyUpdates";
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => cliente.AS_ApplyUpdates("P", new object[] { 2 }, 0, out errores, ref dueño)).Message);
            // The delta {2} occurs only in this call, so a single matching line proves it was
            // delivered once.
            Assert.Single(AppServer.AppServer.Llamadas, l => l == "AS_ApplyUpdates P, {2}, 0, null");
            Assert.Equal(DBNull.Value, cliente.AS_ApplyUpdates("P", new object[] { 3 }, 0, out errores, ref dueño));
        }

        [Fact]
        public void AS_OtrasLlamadas_LleganAlServidor()
        {
            Login();
            object dueño = "d";
            Assert.Equal(new object[] { "" }, cliente.AS_DataRequest("P", DBNull.Value));
            Assert.Equal(new object[] { "Q", "d" }, cliente.AS_GetParams("Q", ref dueño));
            Assert.Equal(new object[] { "P", 7, 2, "d" }, cliente.AS_RowRequest("P", 7, 2, ref dueño));
            Assert.Equal(new object[] { "P", "Q" }, cliente.AS_GetProviderNames());
            object parametros = new object[] { 1, "a" };
            cliente.AS_Execute("P", "exec", ref parametros, ref dueño);
            Assert.Contains("AS_Execute P, exec, {1, a}, d", AppServer.AppServer.Llamadas);
        }

        [Fact]
        public void Procedimientos_LleganAlServidor()
        {
            Login();
            object salida;
            string error;
            Assert.Equal(1, cliente.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
            // The one-minute margin on each side allows for clock and call delay.
            Assert.InRange(cliente.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
            cliente.ActualizarSalidas("P1");
            Assert.Contains("ActualizarSalidas P1", AppServer.AppServer.Llamadas);
            cliente.BuscarPathProgramaArreglo(new object[] { "P1" }, "x", "T", "U", out salida);
            Assert.Equal(new object[] { new object[] { "P1" }, "x", "T", "U" }, salida);
            Assert.Equal(3, cliente.GenerarRMT(new object[] { 1, 2, 3 }));
            cliente.AsignaEmpresa(new object[] { "E1" });
            Assert.Contains("AsignaEmpresa E1", AppServer.AppServer.Llamadas);
            Assert.Equal(2, cliente.EjecutarSQL(new object[] { "select", 1 }, out salida, out error));
            Assert.Equal(new object[] { "select", 1 }, salida);
            Assert.Equal("", error);
            AppServer.AppServer.CortarTras = "EjecutarSQL";
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "insert" }, out salida, out error)).Message);
            // As with AS_ApplyUpdates, the lost reply leaves exactly one recorded "insert"
            // statement.
            Assert.Single(AppServer.AppServer.Llamadas, l => l == "EjecutarSQL insert");
        }

        [Fact]
        public void Errores_LleganComoCOMException()
        {
            object salida;
            Assert.Contains("No hay sesión", Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out salida)).Message);
            // A client that never had Set_Appserver called also fails with a COMException.
            Assert.Throws<COMException>(() => new KNmEthex().Generic(new object[] { 1 }, out salida));
        }

        [Fact]
        public void Reconecta_Y_RepiteElLogin()
        {
            Login();
            ReabrirServidor();
            int registros;
            object parametros = 5, dueño = null, salida;
            string error;
            Assert.Equal(new object[] { "P", "", 5 }, cliente.AS_GetRecords("P", -1, out registros, 0, "", ref parametros, ref dueño));
            // Mono reports the lost session as a timeout: the statement is not sent again, but the
            // next one runs on the new session.
            ReabrirServidor();
            Assert.Throws<COMException>(() => cliente.EjecutarSQL(new object[] { "select" }, out salida, out error));
            // The second attempt runs on the new session and returns 1, the length of {"select"}.
            Assert.Equal(1, cliente.EjecutarSQL(new object[] { "select" }, out salida, out error));
        }

        [Fact]
        public void SinReconexion_InformaInactividad()
        {
            Login();
            ReabrirServidor();
            object salida;
            // Unlike AS_GetRecords in Reconecta_Y_RepiteElLogin, Generic after a server restart
            // fails with the inactivity message.
            Assert.Contains("El tiempo de inactividad ha sido superado", Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out salida)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            Login();
            cliente.Dispose();
            object salida;
            // Once the client is disposed, later calls fail as COMException.
            Assert.Throws<COMException>(() => cliente.Generic(new object[] { 1 }, out salida));
        }
    }
}
