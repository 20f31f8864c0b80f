/*
 * Declares the COM-visible contract, under a fixed GUID, that COM clients use to point at a
 * server, log in and call application operations. Data arguments and outputs are typed object so
 * that COM Variants can cross the boundary.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;

namespace KNmTipsiBD
{
    [ComVisible(true),
   GuidAttribute("CFD84796-5C24-4434-9787-7CA8D03989FE")]
    public interface IComAppServer
    {
        void Set_Appserver(string server, string port);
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
