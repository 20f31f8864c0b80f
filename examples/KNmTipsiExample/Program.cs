// Does a COM client's part: KNmTipsiExample.exe HOST PORT USER
using System;
using System.Text;
using KNmTipsiBD;

/// <summary>
/// Nothing guards the argument count, so fewer than three arguments makes the indexing throw before
/// any call is made.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        var server = new KNmTipsi();
        server.Set_Appserver(args[0], args[1]);
        object dataOut;
        string error;
        int code = server.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
        Console.WriteLine("ProgramLogin: " + code + " " + error);
        // Records and the server date are requested only after ProgramLogin returns 0.
        if (code == 0)
        {
            int recsOut;
            // As the tests show, DBNull.Value for the ref parameters reaches the server as an
            // empty list.
            object parameters = DBNull.Value, ownerData = null;
            var packet = (byte[])server.AS_GetRecords("dspEmpleados", 10, out recsOut, 0, "SELECT * FROM EMPLEADOS", ref parameters, ref ownerData);
            Console.WriteLine("AS_GetRecords: " + recsOut + " records, packet " + Encoding.UTF8.GetString(packet));
            Console.WriteLine("BuscarFechaServidor: " + server.BuscarFechaServidor());
        }
        // After Dispose the channel is closed, and further calls on server would throw
        // COMException.
        server.Dispose();
    }
}
