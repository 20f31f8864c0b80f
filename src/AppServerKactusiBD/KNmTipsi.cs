/*
 * Exposes to COM clients a proxy that forwards data-provider and application calls to a sessionful
 * WCF service through the channel held in com. Set_Appserver must run first to create that
 * channel. ProgramLogin records its input so that InicializaServer can rebuild the channel and log
 * in again after a CommunicationException or TimeoutException, and several methods then retry
 * their call once. Variant arguments are cast or wrapped into the object[] shapes the contract
 * expects. Failures reach the COM side as COMException, and Dispose closes or aborts the channel.
 */
using System;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Midas;
using KactusDiscovery;
using KNmTipsiBD.ServiceReference;

namespace KNmTipsiBD
{
    /// <summary>
    /// AutoDual together with the ProgId lets COM callers create this class by name and bind to its
    /// public methods either early or late.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual),
    Guid("8407001C-9893-4FEB-B854-33C6EF4A6C76"),
    ProgId("KNmTipsiBD.KNmTipsi"), ComVisible(true)]
    public class KNmTipsi : IComAppServer, IAppServer, IDisposable
    {
        /// <summary>
        /// Channel proxy to the service. It is null until Set_Appserver runs and is replaced on
        /// each reconnect, so every forwarding call depends on Set_Appserver having run first.
        /// </summary>
        private IKNmTipsiWCF com;

        /// <summary>
        /// Text shown in place of the exception message when a timeout or communication failure is
        /// reported instead of retried; it tells the user that the idle time was exceeded and asks
        /// them to log in again.
        /// </summary>
        private string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                // A null reply is replaced with DBNull.Value so the COM caller receives a database
                // null rather than an empty Variant.
                return result != null ? result : DBNull.Value;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects by recreating the channel and replaying the saved login, then retries
                // once. The retry runs outside the try, so whatever it throws reaches the caller
                // without being wrapped.
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result != null ? result : DBNull.Value;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                var result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
                return result != null ? result : DBNull.Value;
            }
            catch (Exception e)
            {
                // Other errors keep their type name, joined directly to the message with no
                // separator, e.g. "System.InvalidCastException" immediately followed by its text.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            // The contract needs a non-null command string, so null becomes "".
            if (CommandText == null) CommandText = "";
            // A DBNull parameter set becomes "", which is then wrapped below into the one-element
            // array {""}.
            if (Params is DBNull) Params = "";
            object[] valParam;
            // The contract takes object[] by ref, so a scalar is wrapped into a single slot; for
            // example, Params = 5 is sent as {5}.
            if (Params is object[]) valParam = (object[])Params;
            else
            {
                valParam = new object[1];
                valParam[0] = Params;
            }
            try
            {
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref valParam, ref OwnerData);
                // The caller's Params is reset to "" rather than receiving valParam, so any
                // changes the service makes to the parameter array are not returned to COM.
                Params = "";
                return result;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref valParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (TimeoutException e)
            {
                InicializaServer();
                var result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref valParam, ref OwnerData);
                Params = "";
                return result;
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] valParam;
            // Data must be DBNull or object[]. The cast sits before the try, so a non-array value
            // raises InvalidCastException directly instead of a COMException.
            if (!(Data is DBNull)) valParam = (object[])Data;
            else
            {
                valParam = new object[1];
                valParam[0] = "";
            }
            try
            {
                return com.AS_DataRequest(ProviderName, valParam);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_DataRequest(ProviderName, valParam);
            }
            catch (TimeoutException e)
            {
                // Unlike a communication error, a timeout here is not retried and is reported as
                // the inactivity message.
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetProviderNames()
        {
            try
            {
                return com.AS_GetProviderNames();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Same reconnect-and-retry-once pattern as the update and fetch methods; timeouts
                // fall through to the inactivity message.
                InicializaServer();
                return com.AS_GetProviderNames();
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                // OwnerData is passed by ref on the retry as well, so the caller sees whatever the
                // second call writes back.
                return com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new System.Runtime.InteropServices.COMException(e.GetType().FullName + e.Message);
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                InicializaServer();
                return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                // No reconnect is attempted here. A communication failure surfaces only its own
                // message, and a timeout surfaces the inactivity message.
                com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                 throw new COMException(e.Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        /// <summary>
        /// Last login input, replayed by InicializaServer so that a rebuilt channel gets a fresh
        /// session with the same credentials.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// These two receive the outputs of a replayed login; only the error text is read, when the
        /// login returns 1.
        /// </summary>
        private object g_data_out;
        private string g_Txterror;
        /// <summary>
        /// Address remembered by Set_Appserver so that a reconnect targets the same endpoint.
        /// </summary>
        private string g_server;
        private string g_port;

        /// <summary>
        /// Rebuilds the channel and logs in again. It is called only from catch blocks, so it
        /// relies on Set_Appserver and ProgramLogin having run at least once before.
        /// </summary>
        private void InicializaServer()
        {
            Set_Appserver(g_server, g_port);
            // ProgramLogin returns 1 on communication or timeout failure, which turns here into a
            // COMException carrying that failure's text and stops the retry.
            if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {

                // The input is saved before the cast and the call, so even a login that fails
                // becomes the input later replayed by InicializaServer.
                g_data_in = p_data_in;

                // A non-array input throws inside the try and comes back as a COMException with
                // only the message.
                object[] parametros = (object[])p_data_in;

                object[] datosSalida;
                int aux = com.ProgramLogin(parametros, out datosSalida, out p_txtError);
                p_data_out = datosSalida;

                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Transport failures are returned as code 1 with a boxed 0 as output, not thrown.
                // This lets InicializaServer and COM callers check the code and read the error
                // text.
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (TimeoutException e)
            {
                p_data_out = 0;
                p_txtError = e.Message;
                return 1;
            }
            catch (Exception e)
            {
                throw new COMException(e.Message);
            }
        }

        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] valParam;
            // A DBNull input is sent as the one-element array {""}; any other value must already
            // be object[], and a different value throws InvalidCastException before the try.
            if (pDataIN is DBNull)
            {
                valParam = new object[1];
                valParam[0] = "";
            }
            else valParam = (object[])pDataIN;

            try
            {
                object[] pDataOUT1;
                int aux = com.Generic(valParam, out pDataOUT1);
                pDataOUT = pDataOUT1;
                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Generic never reconnects: both transport failures report the exception type name
                // followed by the inactivity message.
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + e.Message);
            }
        }

        public DateTime BuscarFechaServidor()
        {
            try
            {
                return com.BuscarFechaServidor();
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // From here on, the type name and the text are separated by two spaces, e.g.
                // "System.TimeoutException" followed by two spaces and Message.
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                com.ActualizarSalidas(pStCodProg);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }


        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                // This cast is inside the try, so a non-array argument surfaces as a COMException
                // naming InvalidCastException.
                object[] pArrPrograma1 = (object[])pArrPrograma;

                object[] pDataOUT1;
                com.BuscarPathProgramaArreglo(pArrPrograma1, pStParams, pStTipUsua, pStCodUsua, out pDataOUT1);
                // The typed array is copied into the object out parameter so that COM receives it
                // as a Variant.
                pDataOUT = pDataOUT1;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                object[] valParam = (object[])pDataIN;
                // The service's integer result is returned unchanged to the COM caller.
                return com.GenerarRMT(valParam);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                object[] valParam = (object[])pDataIN;
                // The call has no result; a transport failure is reported as the inactivity
                // message and is not retried.
                com.AsignaEmpresa(valParam);
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException e)
            {
                throw new COMException(e.GetType().FullName + "  " + Message);
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] valParam = (object[])pDataIN;
                object[] pDataOUT1;
                int aux = com.EjecutarSQL(valParam, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return aux;
            }
            catch (System.ServiceModel.FaultException ex)
            {
                throw new System.Runtime.InteropServices.COMException(ex.Message);
            }
            catch (CommunicationException e)
            {
                // Reconnects, then repeats the cast and the call, because the variables from the
                // try block are out of scope here; an exception from the retry propagates
                // unwrapped.
                InicializaServer();
                object[] valParam = (object[])pDataIN;
                object[] pDataOUT1;
                int aux = com.EjecutarSQL(valParam, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return aux;
            }
            catch (TimeoutException e)
            {
                // Timeouts get the same single reconnect-and-retry as communication errors in this
                // method.
                InicializaServer();
                object[] valParam = (object[])pDataIN;
                object[] pDataOUT1;
                int aux = com.EjecutarSQL(valParam, out pDataOUT1, out pStError);
                pDataOUT = pDataOUT1;
                return aux;
            }
            catch (Exception e)
            {
                throw new COMException(e.GetType().FullName + "  " + e.Message);
            }
        }

        public void Set_Appserver(string server, string port)
        {
            // Server and port are stored before the channel is created, so InicializaServer can
            // rebuild the channel against the same address.
            g_server = server;
            g_port = port;
            com = new ServiceWrapper<IKNmTipsiWCF>(server, port).Channel;
        }

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }


        public void Dispose()
        {
            if (com != null)
            {
                // A faulted channel is aborted because WCF's Close throws on a faulted channel;
                // otherwise Close performs an orderly shutdown of the session.
                if (((IClientChannel)com).State == CommunicationState.Faulted )
                    ((IClientChannel)com).Abort();
                else
                    ((IClientChannel)com).Close();
            }
        }

    }
}
