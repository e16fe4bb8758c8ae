// Does the desktop client's part: points a KAcProce at the application server, logs in, asks for
// the server date, then applies two rows to a provider and reads them back through Midas.IAppServer.
// dotnet run --project examples/KAcProceExample -- <host> <port> <user>
using System;
using KAcProceBD;

namespace KAcProceExample
{
public static class Program {
		public static void Main(string[] args) {
			using (KAcProce kacproce = new KAcProce()) {
				IKAcProce client = kacproce;
				client.Set_Appserver(args[0], args[1]);
				int login = client.ProgramLogin(new object[] { args[2] }, out object dataOut, out string error);
				Console.WriteLine("ProgramLogin: " + login + (login == 0 ? "" : " " + error));
				if (login != 0)
					return;
				Console.WriteLine("BuscarFechaServidor: " + client.BuscarFechaServidor());

				Midas.IAppServer appServer = kacproce;
				object ownerData = null;
				object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
				appServer.AS_ApplyUpdates("Clientes", delta, 0, out int errorCount, ref ownerData);
				object param = DBNull.Value;
				object rows = appServer.AS_GetRecords("Clientes", -1, out int recsOut, 0, null, ref param, ref ownerData);
				Console.WriteLine("AS_GetRecords: " + recsOut);
				foreach (object[] row in (object[])rows)
					Console.WriteLine("  " + string.Join(", ", row));
				Console.WriteLine("AS_GetProviderNames: " + string.Join(", ", (object[])appServer.AS_GetProviderNames()));
			}
		}
}
}
