/*
 * Each test starts an AppServerHost on a port the system picks and points a fresh KAcProce at it,
 * calls KAcProce as IKAcProce or as the IAppServer methods, and checks values that KAcProceService
 * computes from what it was sent. Failures reach the test as COMException, matched by the inner
 * exception's type name or by the server's fault text. xUnit builds a new class instance per test,
 * but KAcProceService keeps provider rows in a static dictionary, so each test writes to a
 * provider name of its own.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KAcProceBD;
using Xunit;

namespace KAcProceBD.Tests
{
/// <summary>
/// Drives KAcProce as the desktop client does, against the stand-in application server started
/// on a free loopback port for each test.
/// </summary>
public class KAcProceTests : IDisposable {
		private readonly AppServerHost server = new AppServerHost();
		private readonly int port;
		private readonly KAcProce kacproce = new KAcProce();

		public KAcProceTests() {
			// Port 0 lets the system choose a port; it is kept so that LostSession can restart the
			// server at the address the client already uses.
			port = server.Start(0);
			kacproce.Set_Appserver("localhost", port.ToString());
		}

		public void Dispose() {
			server.Stop();
		}

		private KAcProce LoggedIn() {
			// The result is not checked; without a login the server session faults every operation
			// except ProgramLogin with "Sesión sin ingreso".
			kacproce.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error);
			return kacproce;
		}

		// The server answers five seconds after running each operation; the client waits half a second.
		private void SlowServer() {
			server.Delay = TimeSpan.FromSeconds(5);
			// Reads the private field com by reflection; if it is renamed, GetValue gets a null
			// field and throws NullReferenceException before any timeout is set.
			object channel = typeof(KAcProce).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(kacproce);
			((IContextChannel)channel).OperationTimeout = TimeSpan.FromMilliseconds(500);
		}

		/// <summary>
		/// Swaps Console.Out to capture what the server session prints, which works because the
		/// server runs in this same process; finally restores it even if call throws.
		/// </summary>
		private static string Output(Action call) {
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try {
				call();
			}
			finally {
				Console.SetOut(console);
			}
			return output.ToString();
		}

		[Fact]
		public void ProgramLogin_AcceptsUserAndRefusesEmptyOne() {
			Assert.Equal(0, kacproce.ProgramLogin(new object[] { "ana" }, out object dataOut, out string error));
			Assert.Equal(new object[] { "ana" }, (object[])dataOut);
			Assert.Equal("", error);

			Assert.Equal(1, kacproce.ProgramLogin(new object[] { "" }, out dataOut, out error));
			Assert.Equal("Usuario no válido", error);
		}

		[Fact]
		public void BuscarFechaServidor_ReturnsServerDate() {
			// Server and test share one clock, so a minute either way is enough.
			Assert.InRange(LoggedIn().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
		}

		[Fact]
		public void Generic_SendsDBNullAsEmptyString() {
			// DBNull.Value reaches the server as { "" }, so Generic echoes that array and returns
			// its length 1.
			Assert.Equal(1, LoggedIn().Generic(DBNull.Value, out object dataOut));
			Assert.Equal(new object[] { "" }, (object[])dataOut);
		}

		[Fact]
		public void ActualizarSalidas_ReachesSession() {
			Assert.Contains("ana ActualizarSalidas PRG01", Output(() => LoggedIn().ActualizarSalidas("PRG01")));
		}

		[Fact]
		public void AsignaEmpresa_ReachesSession() {
			Assert.Contains("ana AsignaEmpresa 01 Norte", Output(() => LoggedIn().AsignaEmpresa(new object[] { "01", "Norte" })));
		}

		[Fact]
		public void BuscarPathProgramaArreglo_ReturnsPaths() {
			// The server appends a space and pStParams to each entry: "nomina" becomes "nomina
			// -x".
			LoggedIn().BuscarPathProgramaArreglo(new object[] { "nomina", "ventas" }, "-x", "A", "ana", out object dataOut);
			Assert.Equal(new object[] { "nomina -x", "ventas -x" }, (object[])dataOut);
		}

		[Fact]
		public void GenerarRMT_ReturnsServerResult() {
			Assert.Equal(3, LoggedIn().GenerarRMT(new object[] { 1, 2, 3 }));
		}

		[Fact]
		public void EjecutarSQL_ReturnsServerResult() {
			Assert.Equal(0, LoggedIn().EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));
			Assert.Equal(new object[] { "SELECT 1" }, (object[])dataOut);
			Assert.Equal("", error);

			// A timed-out statement may still run on the server, so it is reported, not sent again.
			SlowServer();
			Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => kacproce.EjecutarSQL(new object[] { "UPDATE" }, out dataOut, out error)).Message);
		}

		[Fact]
		public void AS_ApplyUpdates_ThenGetRecordsReadsRowsBack() {
			object ownerData = null;
			object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
			// The server returns null, which the client hands back as DBNull.Value.
			Assert.Equal(DBNull.Value, LoggedIn().AS_ApplyUpdates("Aplicar", delta, 0, out int errorCount, ref ownerData));
			Assert.Equal(0, errorCount);

			object param = DBNull.Value;
			object rows = kacproce.AS_GetRecords("Aplicar", -1, out int recsOut, 0, null, ref param, ref ownerData);
			Assert.Equal(2, recsOut);
			Assert.Equal(delta, rows);
			// param went out as DBNull.Value and comes back through ref as "".
			Assert.Equal("", param);

			// A timed-out delta may already be applied, so it is reported, not applied again.
			SlowServer();
			Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => kacproce.AS_ApplyUpdates("Lento", new object[] { 3 }, 0, out errorCount, ref ownerData)).Message);
			// Delay is read before each reply, so clearing it lets the next call answer within the
			// 500 ms timeout; the single row shows the timed-out delta was applied once.
			server.Delay = TimeSpan.Zero;
			kacproce.AS_GetRecords("Lento", -1, out recsOut, 0, null, ref param, ref ownerData);
			Assert.Equal(1, recsOut);
		}

		[Fact]
		public void AS_GetProviderNames_ListsProviders() {
			object ownerData = null;
			LoggedIn().AS_ApplyUpdates("Nombres", new object[0], 0, out int errorCount, ref ownerData);
			Assert.Contains("Nombres", (object[])kacproce.AS_GetProviderNames());
		}

		[Fact]
		public void AS_DataRequest_SendsDBNullAsEmptyString() {
			// The server echoes Data, so this shows DBNull.Value arriving as { "" }.
			Assert.Equal(new object[] { "" }, (object[])LoggedIn().AS_DataRequest("Datos", DBNull.Value));
		}

		[Fact]
		public void AS_GetParams_ReturnsServerResult() {
			object ownerData = "propietario";
			Assert.Equal("propietario", LoggedIn().AS_GetParams("Datos", ref ownerData));
		}

		[Fact]
		public void AS_RowRequest_ReturnsServerResult() {
			object ownerData = null;
			Assert.Equal(new object[] { 7 }, (object[])LoggedIn().AS_RowRequest("Datos", new object[] { 7 }, 0, ref ownerData));
		}

		[Fact]
		public void AS_Execute_ReturnsOwnerData() {
			object param = "", ownerData = null;
			LoggedIn().AS_Execute("Datos", "DELETE", ref param, ref ownerData);
			// The server stores CommandText in OwnerData, which comes back through ref.
			Assert.Equal("DELETE", ownerData);
		}

		[Fact]
		public void Dispose_ClosesChannel() {
			LoggedIn().Dispose();
			// After Dispose, a call fails with a COMException whose message names
			// ObjectDisposedException.
			Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kacproce.GenerarRMT(new object[0])).Message);
		}

		[Fact]
		public void ServerFault_ReachesCallerAsCOMException() {
			// No login yet, so the fault text arrives as the exact message.
			Assert.Equal("Sesión sin ingreso", Assert.Throws<COMException>(() => kacproce.GenerarRMT(new object[0])).Message);

			object param = "", ownerData = null;
			COMException unknown = Assert.Throws<COMException>(() => LoggedIn().AS_GetRecords("Ninguno", -1, out int recsOut, 0, "", ref param, ref ownerData));
			Assert.Equal("Proveedor desconocido: Ninguno", unknown.Message);
		}

		[Fact]
		public void NonArrayArgument_IsInvalidCast() {
			LoggedIn();
			// These two wrap the cast failure in COMException, while AS_DataRequest lets
			// InvalidCastException out unwrapped.
			Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kacproce.GenerarRMT("x")).Message);
			Assert.Contains("InvalidCastException", Assert.Throws<COMException>(() => kacproce.BuscarPathProgramaArreglo("x", "", "", "", out object dataOut)).Message);
			Assert.Throws<InvalidCastException>(() => kacproce.AS_DataRequest("Datos", "x"));
		}

		[Fact]
		public void LostSession_IsRebuiltOrReported() {
			LoggedIn();
			server.Stop();
			server.Start(port);
			// The restarted server gives a new session with no user, so this success means the
			// client logged in again on the new connection.
			Assert.Equal(0, kacproce.EjecutarSQL(new object[] { "SELECT 1" }, out object dataOut, out string error));

			object ownerData = null;
			kacproce.AS_ApplyUpdates("Perdida", new object[] { new object[] { 1 } }, 0, out int errorCount, ref ownerData);
			server.Stop();
			server.Start(port);
			object param = "";
			kacproce.AS_GetRecords("Perdida", -1, out int recsOut, 0, "", ref param, ref ownerData);
			// The row applied before the restart is still there because the provider dictionary is
			// static.
			Assert.Equal(1, recsOut);

			server.Stop();
			server.Start(port);
			COMException generic = Assert.Throws<COMException>(() => kacproce.Generic(new object[] { 1 }, out dataOut));
			// Generic and AS_Execute are reported after a restart instead of being run on a new
			// session.
			Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", generic.Message);
			Assert.Throws<COMException>(() => kacproce.AS_Execute("Perdida", "", ref param, ref ownerData));
		}
}
}
