// Stand-in for the application server: what one session of IKAcProceWCF answers, every answer
// computed from what it was sent. AppServerHost carries the messages to it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KAcProceBD.ServiceReference;

namespace AppServer
{
public class KAcProceService : IKAcProceWCF {
		// Provider name -> rows. Like the server's data, it outlives sessions and restarts.
		private static readonly Dictionary<string, List<object>> providers = new Dictionary<string, List<object>>();
		// The user of the last accepted ProgramLogin; null until then.
		public string User;

		public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
			lock (providers) {
				if (!providers.ContainsKey(ProviderName))
					providers[ProviderName] = new List<object>();
				providers[ProviderName].AddRange((object[])Delta);
			}
			ErrorCount = 0;
			return null;
		}

		public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData) {
			object[] rows;
			lock (providers) {
				if (!providers.TryGetValue(ProviderName, out List<object> all))
					throw new FaultException("Proveedor desconocido: " + ProviderName);
				rows = (Count < 0 ? all : all.Take(Count)).ToArray();
			}
			RecsOut = rows.Length;
			return rows;
		}

		public object AS_DataRequest(string ProviderName, object[] Data) {
			return Data;
		}

		public object AS_GetProviderNames() {
			lock (providers)
				return providers.Keys.ToArray<object>();
		}

		public object AS_GetParams(string ProviderName, ref object OwnerData) {
			return OwnerData;
		}

		public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
			return Row;
		}

		public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
			OwnerData = CommandText;
		}

		public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError) {
			string user = Convert.ToString(pDataIN?.FirstOrDefault());
			if (user == "") {
				pDataOUT = new object[0];
				pStError = "Usuario no válido";
				return 1;
			}
			User = user;
			pDataOUT = new object[] { user };
			pStError = "";
			return 0;
		}

		public int Generic(object[] pDataIN, out object[] pDataOUT) {
			pDataOUT = pDataIN;
			return pDataIN.Length;
		}

		public DateTime BuscarFechaServidor() {
			return DateTime.Now;
		}

		public void ActualizarSalidas(string pStCodProg) {
			Console.WriteLine(User + " ActualizarSalidas " + pStCodProg);
		}

		public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT) {
			pDataOUT = pArrPrograma.Select(programa => programa + " " + pStParams).ToArray<object>();
		}

		public int GenerarRMT(object[] pDataIN) {
			return pDataIN.Length;
		}

		public void AsignaEmpresa(object[] pDataIN) {
			Console.WriteLine(User + " AsignaEmpresa " + string.Join(" ", pDataIN));
		}

		public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError) {
			if (Convert.ToString(pDataIN?.FirstOrDefault()) == "") {
				pDataOUT = new object[0];
				pStError = "Sentencia vacía";
				return 1;
			}
			pDataOUT = pDataIN;
			pStError = "";
			return 0;
		}
}
}
