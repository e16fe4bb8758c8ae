/*
 * Exposes a COM-visible object that forwards each call from a COM client to a WCF service channel,
 * covering both the IKAcProce operations and the Midas.IAppServer AS_ methods. The client must
 * call Set_Appserver first to build the channel and then ProgramLogin, whose input is kept so the
 * object can rebuild the channel and log in again by itself. Each method converts COM variants to
 * object arrays before the call and turns .NET exceptions into COMException afterwards. On a
 * CommunicationException several methods reconnect through InicializaServer and retry exactly
 * once, while the others only report the error. Dispose closes or aborts the channel.
 */
using System;
using KAcProceBD.ServiceReference;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KactusDiscovery;

namespace KAcProceBD
{
/// <summary>
/// COM-facing contract; the fixed Guid keeps the interface ID stable, so early-bound COM clients
/// keep binding to it after a rebuild.
/// </summary>
[ComVisible(true)]
[Guid("BE9D3C5C-346F-45C2-A508-0C0E548AA5FD")]
public interface IKAcProce {
		void Set_Appserver(string host, string port);
		int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
		int Generic(object pDataIN, out object pDataOUT);
		DateTime BuscarFechaServidor();
		void ActualizarSalidas(string pStCodProg);
		void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
		int GenerarRMT(object pDataIN);
		void AsignaEmpresa(object pDataIN);
		int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
}

/// <summary>
/// AutoDual generates a class interface with both IDispatch and vtable access, so late-bound
/// clients can reach the members through the ProgId and early-bound clients through the layout.
/// </summary>
[ComVisible(true)]
[Guid("4FBCE509-0787-4FA4-8DD5-03F7C87D37F4")]
[ProgId("KAcProceBD.KAcProce")]
[ClassInterface(ClassInterfaceType.AutoDual)]
public class KAcProce : IKAcProce, Midas.IAppServer, IDisposable {
		/// <summary>
		/// WCF channel for the session. It is null until Set_Appserver runs, and every forwarding
		/// method dereferences it, so a call made before that ends in the catch-all handler as a
		/// COMException.
		/// </summary>
		private IKAcProceWCF com;
		/// <summary>
		/// Last input given to ProgramLogin, replayed by InicializaServer to log in again after a
		/// reconnect.
		/// </summary>
		private object g_data_in;
		/// <summary>
		/// Receives the output of that replayed login and is not read afterwards.
		/// </summary>
		private object g_data_out;
		/// <summary>
		/// Error text from the replayed login, used as the message of the exception thrown when
		/// that login returns 1.
		/// </summary>
		private string g_Txterror;
		private string g_host;
		private string g_port;
		/// <summary>
		/// Appended to the exception type name when a call times out or, in the methods that do not
		/// retry, loses its connection; it tells the user the idle time was exceeded and to log in
		/// again.
		/// </summary>
		private String Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

		/// <summary>
		/// Parameterless so COM can create the object through its ProgId; no channel exists until
		/// Set_Appserver is called.
		/// </summary>
		public KAcProce() {

		}

		/// <summary>
		/// Rebuilds the channel from the stored host and port and replays the stored login. A
		/// connection failure inside that login returns 0 instead of throwing, so the caller goes
		/// on to its retry on the new channel, and that retry reports the failure.
		/// </summary>
		private void InicializaServer() {
			Set_Appserver(g_host, g_port);
			if (ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
				throw new System.Runtime.InteropServices.COMException(g_Txterror);
		}
		public void Set_Appserver(string host, string port) {
			g_host = host;
			g_port = port;
			// Every call creates a new channel, and the previous one is released. The values are
			// kept so InicializaServer can rebuild it.
			if (com != null)
				((IClientChannel) com).Abort();
			com = new ServiceWrapper<IKAcProceWCF>(host, port).Channel;
		}


		#region Midas_Interface
			 ///Midas
				public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData) {
					object result;
					// FaultException derives from CommunicationException, so its handler must come
					// first: faults raised by the service reach the caller as COMException with no
					// reconnect, while transport failures fall through to the retry below.
					try {
							result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
							// A null result becomes DBNull.Value, so the COM caller receives a
							// Null variant; the retry path does the same.
							if (result == null)
								return System.DBNull.Value;
							return result;
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
					}
					catch (CommunicationException) {
						// The retry sits outside the try, so if the second attempt also fails, the
						// caller gets the raw .NET exception rather than a COMException.
						InicializaServer();
						result = com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);
						if (result == null)
							return System.DBNull.Value;
						return result;
					}
					catch (TimeoutException exct) {
						// A timeout is not retried: the server may already have applied the delta.
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						// The full type name is joined directly to the message with no separator,
						// for example System.InvalidOperationException followed at once by its
						// text.
						throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + exc.Message); 
					} 		
					finally {
            
					}
				} 
			 




				public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData) {
					object result;
					
					// The command text is turned into an empty string, so null is never sent to
					// the service.
					if (CommandText == null)
						CommandText = "";
					
					// The service takes an object array. DBNull becomes "" and a single value is
					// wrapped, so Params = 5 is sent as {5} and DBNull as {""}, while an array is
					// passed on as is.
					if (Params is System.DBNull)
						Params = "";

					object[] paramVector;
					if (Params is object[])
						paramVector = (object[])Params;
					else {
						paramVector = new object[] { Params };
					}

					try {
						result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramVector, ref OwnerData);
						// Params is set to "" after the call, so the caller does not receive the
						// parameter values the service returned in paramVector.
						Params = "";
						return result;
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException(exc.Message);
					}
					catch (CommunicationException) {
						InicializaServer();
						result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramVector, ref OwnerData);
						Params = "";
						return result;
					}
					catch (TimeoutException) {
						InicializaServer();
						result = com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref paramVector, ref OwnerData);
						Params = "";
						return result;
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message);
					} 
					finally {
					}
				} 



				
				public object AS_DataRequest(string ProviderName, object Data) {
							object[] valDATA;
							// The cast runs before the try, so Data that is neither DBNull nor an
							// object array escapes as InvalidCastException instead of passing
							// through the handlers below.
							if (!(Data is System.DBNull))
								valDATA = (object[])Data;
							else {
								valDATA = new object[] { "" };
							}
							try {
								return com.AS_DataRequest(ProviderName, valDATA);
							}
							catch (FaultException exc) {
								throw new System.Runtime.InteropServices.COMException( exc.Message);
							}
							catch (CommunicationException) {
								InicializaServer();
								return com.AS_DataRequest(ProviderName, valDATA);
							}
							catch (TimeoutException exct) {
								throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
							}
							catch (Exception exc) {
								throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + exc.Message);
							} 
							finally {
							}
						} 




				public object AS_GetProviderNames() {
					try {
							return com.AS_GetProviderNames();
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException(exc.Message);
					}
					catch (CommunicationException) {
						InicializaServer();
						// The request takes no arguments, so the retry simply repeats it on the
						// new channel.
						return com.AS_GetProviderNames();
					}
					catch (TimeoutException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); 
					} 
					finally {
					}
				}
			 


				public object AS_GetParams(string ProviderName, ref object OwnerData) {
					try {
							return com.AS_GetParams(ProviderName, ref OwnerData);
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
					}
					catch (CommunicationException) {
						InicializaServer();
						return com.AS_GetParams(ProviderName, ref OwnerData);
					}
					catch (TimeoutException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); 
					} 
					finally {
					}
				} 


				public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) {
					try {
						return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException(exc.Message);
					}
					catch (CommunicationException) {
						InicializaServer();
						// OwnerData is passed by ref to both attempts, so the retry sends whatever
						// value the failed first call left in it.
						return com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
					}
					catch (TimeoutException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); 
					} 
					finally {
					}
				} 

				
				/// <summary>
				/// Unlike the other AS_ methods, a lost connection is not retried here; it is
				/// reported with the exception message alone.
				/// </summary>
				public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData) {
					try {
						com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
					}
					catch (CommunicationException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.Message);
					}
					catch (TimeoutException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + exc.Message); 
					} 
					finally {
					}
				} 
				#endregion
		#region Interface

			public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError) {
				try	{
					// The input is stored before the cast, so InicializaServer replays it even if
					// this login then fails.
					g_data_in  = p_data_in;
					object[] dataIn = (object[])p_data_in;
					object[] dataOut;
					int resp = com.ProgramLogin(dataIn, out dataOut, out p_txtError);
					p_data_out = dataOut;
					// The result code comes straight from the service; InicializaServer treats 1
					// as a failed login.
					return resp;
				}
				catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException(exc.Message);
				}
				catch (CommunicationException exct) { 
							// Connection and timeout failures do not throw. The caller gets 0 as
							// the return value and in p_data_out, with the exception message in
							// p_txtError, and must read that text to tell them apart from a
							// service answer.
							p_data_out = 0;
							p_txtError = exct.Message;
							return 0;
				}
				catch (TimeoutException exct) {
							p_data_out = 0;
							p_txtError = exct.Message;
							return 0;
				}
				catch (Exception exc) {
						// Other errors, including input that is not an object array, carry only
						// the message, without the type name the other methods add.
						throw new System.Runtime.InteropServices.COMException(exc.Message);
				} 
				finally {

				}
			} 



			public int Generic(object pDataIN, out object pDataOUT) {
                    object[] valDATA;
					// DBNull is sent as {""}. Any other input that is not an array throws
					// InvalidCastException here, before the try.
					if (pDataIN is System.DBNull)
						valDATA = new object[] { "" };
					else
							valDATA  = (object[])pDataIN;
					try	{ 
						object[] dataOut;
						int resp =  com.Generic(valDATA, out dataOut);
                        pDataOUT = dataOut;
						return resp;
					}
					catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
					}
					catch (CommunicationException exct) {
						// Generic never reconnects: a lost connection and a timeout both end in a
						// COMException with the inactivity text appended directly to the type
						// name.
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (TimeoutException exct) {
						throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + Message); 
					}
					catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + exc.Message);
					} 
					finally {

					}
			  }
      
      
			public DateTime BuscarFechaServidor()
			  {
				try	{
					return com.BuscarFechaServidor();
				}
				catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException exct) {
    				// From here on the type name and the text are separated by two spaces. On
    				// failure this method throws instead of returning a default date.
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
  				catch (TimeoutException exct) {
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
				catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + "  " + exc.Message);
				} 
				finally {

				}
			  }
      
      
			public void ActualizarSalidas(string pStCodProg)
			  {
				try
				{ 
					 com.ActualizarSalidas(pStCodProg);
				}
				catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException exct) {
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
  				catch (TimeoutException exct) {
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
				catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + "  " + exc.Message);
				} 
				finally {
				}
			  }



			public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
			  {
				try
				{ 
				    object[] dIn = (object[])pArrPrograma;
                    object[] dOut;
					com.BuscarPathProgramaArreglo(dIn, pStParams, pStTipUsua, pStCodUsua, out dOut);
                    // A null array from the service reaches the caller as null in pDataOUT.
                    pDataOUT = dOut;
				}
				catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException exct) {
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
  				catch (TimeoutException exct) {
    				throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message);
  				}
				catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException( exc.GetType().FullName + "  " + exc.Message);
				} 
				finally {
				}
			  }



			public int GenerarRMT(object pDataIN)
			  {
				try	{ 
                 // The cast is inside the try, so input that is not an object array is reported as
                 // a COMException naming System.InvalidCastException.
                 object[] dIn = (object[]) pDataIN;
					return com.GenerarRMT(dIn);
					}
				catch (FaultException exc) {
						  throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException exct) {
					throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message); 
				}
				catch (TimeoutException exct) {
					throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message); 
				}
				catch (Exception exc) {
						  throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
				} 
				finally {

				}
			  }


      
			public void AsignaEmpresa(object pDataIN)
			  {
				try
				{ 
                 object[] dataIn = (object[])pDataIN;
					com.AsignaEmpresa(dataIn);
                        
				}
				catch (FaultException exc) {
						  throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException exct) {
					throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message); 
				}
				catch (TimeoutException exct) {
					throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message); 
				}
				catch (Exception exc) {
						  throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " + exc.Message);
				} 
				finally {
				}
			  }



			public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
			  {

				try	{ 
                    object[] dataIn  = (object[]) pDataIN;
					object[] dataOut;
					// pStError is filled only by the service; when the call fails, the exception
					// carries the error instead.
					int resp =  com.EjecutarSQL(dataIn,  out dataOut, out  pStError);
					pDataOUT = dataOut;
					return resp;
				}
				catch (FaultException exc) {
						throw new System.Runtime.InteropServices.COMException( exc.Message);
				}
				catch (CommunicationException) {
					// The input is cast again because the locals of the try block are out of scope
					// here. As in the other retries, a second failure escapes as the raw
					// exception.
					InicializaServer();
					object[] dataIn  = (object[]) pDataIN;
					object[] dataOut;
					int resp =  com.EjecutarSQL(dataIn, out dataOut, out pStError);
					pDataOUT = dataOut;
					return resp;
				}
				catch (TimeoutException exct) {
					// A timeout is not retried: the server may still be running the statement.
					throw new System.Runtime.InteropServices.COMException(exct.GetType().FullName + "  " + Message); 
				}
				catch (Exception exc) {
						throw new System.Runtime.InteropServices.COMException(exc.GetType().FullName + "  " +exc.Message);
				} 
				finally {

				}
			  }
		#endregion



		#region DESTRUCTOR

		private void OnChannelFaulted(object sender, EventArgs e) {
		}

		/// <summary>
		/// Close on a faulted channel throws, so a faulted channel is aborted instead, and an open
		/// one is closed normally.
		/// </summary>
		public void Dispose()
		{
			if (com != null) {
				if (((IClientChannel) com).State == CommunicationState.Faulted)
					((IClientChannel) com).Abort();
				else
					((IClientChannel) com).Close();
			}
		}

		#endregion


	}

}
