// Stand-in for the application server: listens on 127.0.0.1 and speaks net.tcp itself (framing
// records, and the WCF client package's binary session encoder for the messages), handing each
// operation of IKAcProceWCF to one KAcProceService per connection.
// Start: dotnet run --project stubs/AppServer -- <port>
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using KAcProceBD.ServiceReference;

namespace AppServer
{
public class AppServerHost {
		private static readonly string Ns = typeof(IKAcProceWCF).GetCustomAttribute<ServiceContractAttribute>().Namespace;
		private static readonly Type[] KnownTypes = { typeof(object[]) };
		private TcpListener listener;
		private readonly List<TcpClient> clients = new List<TcpClient>();
		// How long each answer waits after its operation has run, as on a busy server.
		public TimeSpan Delay;

		public static void Main(string[] args) {
			int port = new AppServerHost().Start(int.Parse(args[0]));
			Console.WriteLine("Escuchando en net.tcp://127.0.0.1:" + port + "/IKAcProceWCF");
			Thread.Sleep(Timeout.Infinite);
		}

		/// <summary>
		/// Starts listening on 127.0.0.1 at port (0 takes a free one) and returns the port.
		/// </summary>
		public int Start(int port) {
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Start();
			TcpListener accepting = listener;
			Task.Run(async () => {
				while (true) {
					TcpClient client = await accepting.AcceptTcpClientAsync();
					lock (clients)
						clients.Add(client);
					_ = Task.Run(() => Serve(client));
				}
			});
			return ((IPEndPoint)listener.LocalEndpoint).Port;
		}

		/// <summary>
		/// Stops listening and drops the open connections, as a server that goes down would.
		/// </summary>
		public void Stop() {
			listener.Stop();
			lock (clients) {
				foreach (TcpClient client in clients)
					client.Close();
				clients.Clear();
			}
		}

		private void Serve(TcpClient client) {
			KAcProceService session = new KAcProceService();
			MessageEncoder encoder = new BinaryMessageEncodingBindingElement().CreateMessageEncoderFactory().CreateSessionEncoder();
			BufferManager buffers = BufferManager.CreateBufferManager(0, int.MaxValue);
			try {
				BinaryReader reader = new BinaryReader(client.GetStream());
				BinaryWriter writer = new BinaryWriter(client.GetStream());
				// Preamble: version (2 bytes), mode, via, encoding, up to the preamble end 0C.
				for (byte record; (record = reader.ReadByte()) != 0x0C; ) {
					if (record == 0x00)
						reader.ReadBytes(2);
					else if (record == 0x02)
						reader.ReadBytes(reader.Read7BitEncodedInt());
					else
						reader.ReadByte();
				}
				writer.Write((byte)0x0B);
				// Sized envelopes (06) until the end record (07).
				while (reader.ReadByte() == 0x06) {
					byte[] data = reader.ReadBytes(reader.Read7BitEncodedInt());
					Message reply = Dispatch(session, encoder.ReadMessage(new ArraySegment<byte>(data), buffers));
					Thread.Sleep(Delay);
					ArraySegment<byte> bytes = encoder.WriteMessage(reply, int.MaxValue, buffers);
					writer.Write((byte)0x06);
					writer.Write7BitEncodedInt(bytes.Count);
					writer.Write(bytes.Array, bytes.Offset, bytes.Count);
				}
				writer.Write((byte)0x07);
			}
			catch (Exception) {
				// The connection was dropped, by the client or by Stop.
			}
			lock (clients)
				clients.Remove(client);
			client.Close();
		}

		private static Message Dispatch(KAcProceService session, Message request) {
			string action = request.Headers.Action;
			MethodInfo method = typeof(IKAcProceWCF).GetMethod(action.Substring(action.LastIndexOf('/') + 1));
			ParameterInfo[] parameters = method.GetParameters();
			object[] args = new object[parameters.Length];
			XmlDictionaryReader body = request.GetReaderAtBodyContents();
			body.ReadStartElement(method.Name, Ns);
			foreach (ParameterInfo parameter in parameters)
				if (!parameter.IsOut)
					args[parameter.Position] = Serializer(parameter.ParameterType, parameter.Name).ReadObject(body);
			Message reply;
			try {
				if (method.Name != "ProgramLogin" && session.User == null)
					throw new FaultException("Sesión sin ingreso");
				object result = method.Invoke(session, BindingFlags.DoNotWrapExceptions, null, args, null);
				reply = Message.CreateMessage(request.Version, action + "Response", new Response(method, result, args));
			}
			catch (FaultException fault) {
				reply = Message.CreateMessage(request.Version, fault.Code, fault.Message, "http://www.w3.org/2005/08/addressing/soap/fault");
			}
			reply.Headers.RelatesTo = request.Headers.MessageId;
			return reply;
		}

		private static DataContractSerializer Serializer(Type type, string name) {
			return new DataContractSerializer(type.IsByRef ? type.GetElementType() : type, name, Ns, KnownTypes);
		}

		/// <summary>
		/// The reply body: OperationResponse with OperationResult (unless void), then the ref and
		/// out parameters.
		/// </summary>
		private class Response : BodyWriter {
			private readonly MethodInfo method;
			private readonly object result;
			private readonly object[] args;

			public Response(MethodInfo method, object result, object[] args) : base(true) {
				this.method = method;
				this.result = result;
				this.args = args;
			}

			protected override void OnWriteBodyContents(XmlDictionaryWriter writer) {
				writer.WriteStartElement(method.Name + "Response", Ns);
				if (method.ReturnType != typeof(void))
					Serializer(method.ReturnType, method.Name + "Result").WriteObject(writer, result);
				foreach (ParameterInfo parameter in method.GetParameters())
					if (parameter.ParameterType.IsByRef)
						Serializer(parameter.ParameterType, parameter.Name).WriteObject(writer, args[parameter.Position]);
				writer.WriteEndElement();
			}
		}
}
}
