/*
 * Declares the COM interface, under a fixed GUID, through which clients reach KNmEthex:
 * Set_Appserver picks the endpoint, ProgramLogin logs in, and the other methods forward requests
 * to the service. Array arguments are typed as plain object so COM callers can pass variants.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmEthexBD
{
    [ComVisible(true), Guid("51FB3F24-DD94-490A-90CA-9CC8BCEC95EF")]
    public interface IKNmEthex
    {
        void Set_Appserver(string pStServidor, string pStServicio);
        /// <summary>
        /// On a transport error returns 1 and fills p_txtError instead of raising a COM error.
        /// </summary>
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
