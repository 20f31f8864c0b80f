// Stand-in for the Kactus application server's WCF service KNmTipsiWCF, which is a whole
// application server with its database. It answers each call from the call's own arguments
// and from what the session was given before (login user, company, program code).
// Usage: KNmTipsiWCF.exe PORT; it stops when its standard input ends.
using System;
using System.Linq;
using System.ServiceModel;
using System.Text;
using KNmTipsiBD.ServiceReference;

namespace KNmTipsiWCF
{
    // Mono's host sends a FaultException's message only with IncludeExceptionDetailInFaults
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmTipsiWCF : IKNmTipsiWCF
    {
        private string user;
        private string empresa = "";
        private string salida = "";

        public static void Main(string[] args)
        {
            var host = new ServiceHost(typeof(KNmTipsiWCF));
            host.AddServiceEndpoint(typeof(IKNmTipsiWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/KNmTipsiWCF");
            host.Open();
            Console.WriteLine("KNmTipsiWCF listening on port " + args[0]);
            Console.In.ReadToEnd();
            host.Abort();
        }

        private void Session()
        {
            if (user == null) throw new FaultException("Sesion no iniciada: llame a ProgramLogin");
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string name = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[] { name, pDataIN == null ? 0 : pDataIN.Length };
            if (name == "")
            {
                pStError = "Usuario vacio: acceso denegado";
                return 1;
            }
            user = name;
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Session();
            ErrorCount = 0;
            OwnerData = ProviderName + " aplicado: " + Delta;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Session();
            RecsOut = Count;
            OwnerData = ProviderName + ":" + Options;
            return Encoding.UTF8.GetBytes(ProviderName + "|" + CommandText + "|" + string.Join(",", Params));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Session();
            return ProviderName + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Session();
            return "dsp" + user;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Session();
            OwnerData = ProviderName + ":" + OwnerData;
            return "Params de " + ProviderName;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Session();
            OwnerData = RequestType;
            return ProviderName + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Session();
            Params = CommandText + "(" + Params + ")";
            OwnerData = ProviderName;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Session();
            pDataOUT = new object[] { user, empresa, salida }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Session();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Session();
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("Codigo de programa vacio");
            salida = pStCodProg;
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Session();
            pDataOUT = pArrPrograma.Select(p => (object)(empresa + "\\" + p + " " + pStParams + " " + pStTipUsua + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Session();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Session();
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Session();
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { empresa, sql.Length };
            pStError = sql == "" ? "Sentencia SQL vacia" : "";
            return sql == "" ? 1 : 0;
        }
    }
}
