/*
 * Connects COM clients to a WCF session service. Each public method forwards its arguments over
 * the channel held in com, reshaping variant input such as DBNull or a single value into the
 * object[] the contract expects, and turns each failure into a COMException. Set_Appserver must
 * run first, since com stays null until then, and ProgramLogin should follow, because the
 * reconnect path replays both with the stored server, service and login input. On a communication
 * error some methods rebuild the channel through InicializaServer, log in again and resend once;
 * others only report the error. Dispose releases the channel.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmEthexBD
{
    [ComVisible(true), ClassInterface(ClassInterfaceType.AutoDual), Guid("E6F26C70-0CCF-44D4-AE7B-20C345D1DD41"), ProgId("KNmEthexBD.KNmEthex")]
    public class KNmEthex : IKNmEthex, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// Inactivity notice appended to the exception type name whenever a timeout, or in several
        /// methods a communication error, is reported instead of resent.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
        /// <summary>
        /// Proxy for the current session: null until Set_Appserver runs, replaced on each
        /// reconnect, and closed or aborted by Dispose.
        /// </summary>
        private ServiceReference.IKNmEthexWCF com = null;


        public KNmEthex()
        {
        }

        #region LOCAL
        /// <summary>
        /// Rebuilds the session after a transport failure by reopening the channel with the last
        /// server and service, then replaying the last login input on the new channel. A failed
        /// replay throws before any caller can resend its request, so the client sees the login
        /// error instead of a result.
        /// </summary>
        void InicializaServer()
        {
            Set_Appserver(g_Servidor, g_Servicio);
            // A result of 1 is taken as a failed login and its text is raised to the client; a
            // ProgramLogin that caught a transport error also returns 1.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
            {
                throw new System.Runtime.InteropServices.COMException(g_Txterror);
            }
        }
        /// <summary>
        /// g_data_in is the last login input, saved by ProgramLogin for InicializaServer to replay;
        /// g_data_out receives the replayed login's output.
        /// </summary>
        private object g_data_in, g_data_out;
        /// <summary>
        /// g_Txterror receives the replayed login's error text, which becomes the exception
        /// message; the server and service names are written only by Set_Appserver.
        /// </summary>
        private string g_Txterror, g_Servidor, g_Servicio;
        #endregion

        /// <summary>
        /// Aborts the previous channel and replaces it, and remembers the two values so a
        /// reconnect can reuse them.
        /// </summary>
        public void Set_Appserver(string pStServidor, string pStServicio)
        {
            // Stored before the channel is built, so InicializaServer can later rebuild the same
            // endpoint from them.
            g_Servidor = pStServidor;
            g_Servicio = pStServicio;
            // The old channel is aborted rather than closed, because Abort needs no server round
            // trip and, unlike Close, does not throw on a faulted channel, which is a likely state
            // after the transport errors that lead here.
            if (com != null)
                ((System.ServiceModel.IClientChannel)com).Abort();
            // The proxy taken from the wrapper is later cast to IClientChannel in this method and
            // in Dispose, so it has to be a real WCF channel proxy.
            com = new KactusDiscovery.ServiceWrapper<ServiceReference.IKNmEthexWCF>(pStServidor, pStServicio).Channel;
        }
        void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// On a communication error the call is sent once more after reconnecting; a second failure
        /// inside the handler reaches the client as a raw .NET exception, not through the catch
        /// blocks below. A timeout reconnects without resending, since the server may already have
        /// applied the delta.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            object rVar;
            try
            {
                rVar = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null result becomes DBNull.Value, which reaches a COM caller as a Null variant
                // rather than an Empty one.
                if (rVar == null)
                {
                    return System.DBNull.Value;
                }
                return rVar;

            }
            catch (System.ServiceModel.FaultException a)
            {
                // FaultException derives from CommunicationException, so it is caught first: a
                // fault raised by the server passes on its own text and never triggers a
                // reconnect.
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // InicializaServer has replaced com, so this resend goes over the new channel with
                // the same Delta, MaxErrors and OwnerData.
                object b = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                if (b == null)
                {
                    return System.DBNull.Value;
                }
                return b;

            }
            catch (System.TimeoutException a)
            {
                InicializaServer();
                // Reconnecting before the throw leaves a fresh channel for the client's next call.
                // The message is the type name followed directly by Message, with no separator
                // between them.
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                // Any other failure, for example an InvalidOperationException from the proxy,
                // becomes "System.InvalidOperationException" immediately followed by its own
                // message text.
                throw new COMException(a.GetType().FullName + a.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // A null CommandText is sent to the server as an empty string.
            if (CommandText == null)
            {
                CommandText = "";
            }

            // A DBNull Params, which is how a COM Null variant arrives, becomes an empty string,
            // and the next step wraps it as the one-element array {""}.
            if (Params is System.DBNull)
            {
                Params = "";

            }
            object[] d;
            // An array is sent as it is; any other single value is wrapped, so Params = 7 is sent
            // as d = {7}.
            if (Params is object[] && !(Params is System.DBNull))
            {
                //paso directamente el arreglo
                d = (object[])Params;
            }
            else
            {
                d = new object[1];
                d[0] = Params;
            }

            object b;
            try
            {
                b = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                // On success the client's Params always comes back as an empty string, whatever
                // the server wrote back into d.
                Params = "";
                return b;
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Resent once with the same d on the new channel; a failure of this resend leaves
                // the method as a raw exception, as in AS_ApplyUpdates.
                object c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                Params = "";
                return c;
            }
            catch (System.TimeoutException)
            {
                InicializaServer();
                // Unlike AS_ApplyUpdates and EjecutarSQL, a timeout here is also resent once after
                // reconnecting.
                object c = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref d, ref OwnerData);
                Params = "";
                return c;
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }

        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] h;
            // Data must be an object[] or DBNull. Any other value throws InvalidCastException
            // here, before the try, so it reaches the client without the COMException wrapping.
            // DBNull is sent as {""}.
            if (!(Data is System.DBNull))
            {
                h = (object[])Data;
            }
            else
            {
                h = new object[1];
                h[0] = "";
            }

            try
            {
                return com.AS_DataRequest(ProviderName, h);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Reconnect and resend once; a timeout, below, is only reported, with no
                // reconnect.
                return com.AS_DataRequest(ProviderName, h);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }

        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                // Same single reconnect-and-resend as the other provider calls; this call has no
                // arguments, so there is nothing to reshape first.
                return com.AS_GetProviderNames();
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }

        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }


        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                // Unlike the other provider calls, a communication error here gets no reconnect
                // and no resend; only its message is passed on, so the next call still uses the
                // current channel.
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }
        }


        public int ProgramLogin(object p_data_in, out object p_data_out,out string p_txtError)
        {
            try
            {
                // Saved before the call, so InicializaServer replays this input even when this
                // login fails.
                g_data_in = p_data_in;
                object[] v;
                // p_data_in must be an object[] or null; any other value throws
                // InvalidCastException, which the last catch turns into a COMException that
                // carries only the message.
                int r = com.ProgramLogin((object[])p_data_in, out v, out p_txtError);
                p_data_out = v;
                return r;
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                // On a transport error p_data_out is the integer 0, not an array, so a caller must
                // check for the return value 1 before reading it.
                p_data_out = 0;
                p_txtError= a.Message;
                return 1;
            }
            catch (System.TimeoutException a)
            {
                p_data_out = 0;
                p_txtError = a.Message;
                return 1;
            }
            catch (Exception a)
            {
                // Unlike the other methods, this message leaves out the exception type name.
                throw new COMException(a.Message);
            }

        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] d;
            // DBNull is sent as the one-element array {""}. Any other non-array input throws
            // InvalidCastException before the try and so escapes the COMException wrapping.
            if (pDataIN is System.DBNull)
            {
                d = new object[1];
                d[0] = "";
            }
            else
            {
                d = (object[])pDataIN;
            }
            try
            {
                object[] o;
                int r = com.Generic(d, out o);
                pDataOUT = o;
                return r;
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                // Transport errors are only reported here, with no reconnect; the text is the type
                // name followed directly by Message.
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + a.Message);
            }

        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                // From here on the type name and the text are separated by two spaces, so a
                // timeout reads "System.TimeoutException  " followed by Message.
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua,
                                                          out object pDataOUT)
        {
            try
            {
                object[] c;
                // pArrPrograma must be an object[] or null. The cast is inside the try, so a wrong
                // type becomes a COMException whose text starts with System.InvalidCastException.
                com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out c);
                pDataOUT = c;
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        public int GenerarRMT(object pDataIN)
        {
            try
            {
                // The service's integer result passes back unchanged; as in the methods above, no
                // failure leads to a reconnect.
                return com.GenerarRMT((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                // Errors are raised in the same form as in GenerarRMT and are never resent.
                com.AsignaEmpresa((object[])pDataIN);
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (System.TimeoutException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        /// <summary>
        /// Retried once after reconnecting on a communication error. A timeout reconnects without a
        /// retry, since the server may already have run the statement.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] r;
                // The cast is inside the try, so input that is not an object[] is reported through
                // the last catch as System.InvalidCastException.
                int t = com.EjecutarSQL((object[])pDataIN, out r, out pStError);
                pDataOUT = r;
                return t;
            }
            catch (System.ServiceModel.FaultException a)
            {
                throw new System.Runtime.InteropServices.COMException(a.Message);
            }
            catch (System.ServiceModel.CommunicationException)
            {
                InicializaServer();
                object[] o;
                // pDataOUT and pStError come only from this resend on the new channel; if it
                // fails, the exception leaves the method unwrapped.
                int y = com.EjecutarSQL((object[])pDataIN, out o, out pStError);
                pDataOUT = o;
                return y;
            }
            catch (System.TimeoutException a)
            {
                InicializaServer();
                throw new System.Runtime.InteropServices.COMException(a.GetType().FullName + "  " + this.Message);
            }
            catch (Exception a)
            {
                throw new COMException(a.GetType().FullName + "  " + a.Message);
            }
        }

        #region Miembros de IDisposable

        public void Dispose()
        {
            // Nothing happens when Set_Appserver was never called.
            if (com != null)
            {
                System.ServiceModel.IClientChannel channel = (System.ServiceModel.IClientChannel)com;
                // Close on a faulted channel throws, so a faulted channel is aborted instead; in
                // any other state Close ends the session gracefully.
                if (channel.State == System.ServiceModel.CommunicationState.Faulted)
                    channel.Abort();
                else
                    channel.Close();
            }
        }
        #endregion
    }

}
