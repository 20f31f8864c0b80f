/*
 * Runs KNmTipsiWCF.exe under mono as a child process on a free loopback port and drives a KNmTipsi
 * client against it. The tests cover login results, provider and Kactus calls, faults and closed
 * channels surfacing as COMException, DBNull conversion and reconnecting. xUnit makes a new
 * instance for each test, so each test gets its own server from the constructor, which Dispose
 * stops. Some tests call Dispose or StartServer themselves to stop or restart that server partway
 * through.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using KNmTipsiBD;
using Xunit;

public class KNmTipsiTests : IDisposable
{
    private readonly string port;
    private Process server;

    public KNmTipsiTests()
    {
        // Port 0 lets the OS choose a free port; the listener is stopped so the server can bind
        // it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port.ToString();
        listener.Stop();
        StartServer();
    }

    private void StartServer()
    {
        // The server executable must sit next to the test assembly.
        string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "KNmTipsiWCF.exe");
        server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + port)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
        // The server prints one line after host.Open, so waiting for it keeps clients from
        // connecting too early.
        server.StandardOutput.ReadLine();
    }

    public void Dispose()
    {
        // Closing standard input ends the server's ReadToEnd, so it aborts its host and exits;
        // WaitForExit blocks until then.
        server.StandardInput.Close();
        server.WaitForExit();
    }

    /// <summary>
    /// The client is returned even when login fails, with the result left in code.
    /// </summary>
    private KNmTipsi Login(string user, out object dataOut, out string error, out int code)
    {
        var client = new KNmTipsi();
        client.Set_Appserver("localhost", port);
        code = client.ProgramLogin(new object[] { user }, out dataOut, out error);
        return client;
    }

    /// <summary>
    /// This overload logs in as "ana" and discards the results, for tests that only need a session.
    /// </summary>
    private KNmTipsi Login()
    {
        object dataOut; string error; int code;
        return Login("ana", out dataOut, out error, out code);
    }

    [Fact]
    public void ProgramLoginGivesTheServersDataOrItsRefusal()
    {
        object dataOut; string error; int code;
        Login("ana", out dataOut, out error, out code);
        Assert.Equal(0, code);
        Assert.Equal("ana", ((object[])dataOut)[0]);
        Login("", out dataOut, out error, out code);
        Assert.Equal(1, code);
        Assert.Equal("Usuario vacio: acceso denegado", error);
        // Once the server is stopped, ProgramLogin on a fresh client returns 1 instead of
        // throwing.
        var client = Login();
        Dispose();
        Assert.Equal(1, client.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
    }

    [Fact]
    public void MidasProviderCallsReachTheServer()
    {
        var client = Login();
        // "dspana" is "dsp" joined to the logged-in user.
        Assert.Equal("dspana", client.AS_GetProviderNames());
        object owner = "o";
        Assert.Equal("Params de dsp", client.AS_GetParams("dsp", ref owner));
        Assert.Equal("dsp:o", owner);
        int recs;
        object prms = new object[] { "p1", 2 };
        // prms goes in as an object array that the server joins with commas, recs echoes Count 5,
        // and owner becomes provider:Options, here dsp:3.
        var packet = (byte[])client.AS_GetRecords("dsp", 5, out recs, 3, "SELECT 1", ref prms, ref owner);
        Assert.Equal("dsp|SELECT 1|p1,2", Encoding.UTF8.GetString(packet));
        Assert.Equal(5, recs);
        Assert.Equal("dsp:3", owner);
        Assert.Equal("dsp:fila", client.AS_RowRequest("dsp", "fila", 7, ref owner));
        Assert.Equal(7, owner);
        Assert.Equal("dsp:a,b", client.AS_DataRequest("dsp", new object[] { "a", "b" }));
        int errors;
        // The server returns null, which comes back to the caller as DBNull.Value.
        Assert.Equal(DBNull.Value, client.AS_ApplyUpdates("dsp", new byte[] { 1 }, -1, out errors, ref owner));
        Assert.Equal(0, errors);
        Assert.Equal("dsp aplicado: System.Byte[]", owner);
        prms = "x";
        client.AS_Execute("dsp", "BORRAR", ref prms, ref owner);
        Assert.Equal("BORRAR(x)", prms);
        Assert.Equal("dsp", owner);
    }

    [Fact]
    public void KactusCallsReachTheServer()
    {
        var client = Login();
        // The date comes from the server's clock, so it is only checked to within a minute.
        Assert.True(Math.Abs((client.BuscarFechaServidor() - DateTime.Now).TotalMinutes) < 1);
        client.AsignaEmpresa(new object[] { "EMP1" });
        client.ActualizarSalidas("NM001");
        object dataOut;
        Assert.Equal(1, client.Generic(new object[] { "g" }, out dataOut));
        // Generic puts user, company and program code ahead of the inputs, which shows that
        // session state lasts across calls.
        Assert.Equal(new object[] { "ana", "EMP1", "NM001", "g" }, dataOut);
        string error;
        Assert.Equal(0, client.EjecutarSQL(new object[] { "SELECT 1" }, out dataOut, out error));
        // 8 is the length of "SELECT 1".
        Assert.Equal(new object[] { "EMP1", 8 }, dataOut);
        client.BuscarPathProgramaArreglo(new object[] { "NM001" }, "-p", "A", "ana", out dataOut);
        Assert.Equal(new object[] { "EMP1\\NM001 -p Aana" }, dataOut);
        Assert.Equal(2, client.GenerarRMT(new object[] { 1, 2 }));
    }

    [Fact]
    public void ServerFaultsAndCallsBeforeSetAppserverBecomeComExceptions()
    {
        // The server's FaultException text becomes the COMException message, and a client without
        // Set_Appserver also fails with COMException.
        var fault = Assert.Throws<COMException>(() => Login().ActualizarSalidas(""));
        Assert.Equal("Codigo de programa vacio", fault.Message);
        Assert.Throws<COMException>(() => new KNmTipsi().BuscarFechaServidor());
    }

    [Fact]
    public void DBNullAndNullArgumentsAreConverted()
    {
        var client = Login();
        int recs;
        object prms = DBNull.Value, owner = null, dataOut;
        // A null CommandText and DBNull params leave empty segments in "dsp||", and prms comes
        // back as an empty string.
        var packet = (byte[])client.AS_GetRecords("dsp", 1, out recs, 0, null, ref prms, ref owner);
        Assert.Equal("dsp||", Encoding.UTF8.GetString(packet));
        Assert.Equal("", prms);
        Assert.Equal("dsp:", client.AS_DataRequest("dsp", DBNull.Value));
        // The result 1 is the length the server saw for the converted DBNull argument.
        Assert.Equal(1, client.Generic(DBNull.Value, out dataOut));
    }

    [Fact]
    public void LostConnectionReconnectsAndLogsInAgain()
    {
        var client = Login();
        Dispose();
        // The restarted server holds no session, so the call below can only succeed if the client
        // reconnects and logs in again by itself.
        StartServer();
        int recs;
        object prms = DBNull.Value, owner = null;
        var packet = (byte[])client.AS_GetRecords("dsp", 1, out recs, 0, "S", ref prms, ref owner);
        Assert.Equal("dsp|S|", Encoding.UTF8.GetString(packet));
    }

    [Fact]
    public void DisposeClosesTheChannel()
    {
        var client = Login();
        client.Dispose();
        var closed = Assert.Throws<COMException>(() => client.BuscarFechaServidor());
        // The message names the ObjectDisposedException raised by the closed channel.
        Assert.Contains("ObjectDisposedException", closed.Message);
    }
}
