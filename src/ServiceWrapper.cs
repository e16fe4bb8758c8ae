using System.ServiceModel;

namespace KactusDiscovery
{
/// <summary>
/// Opens the net.tcp channel to the application server at host (name or address) and TCP port.
/// The proxy implements IClientChannel.
/// </summary>
public class ServiceWrapper<T> {
		public T Channel { get; private set; }

		public ServiceWrapper(string host, string port) {
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			EndpointAddress address = new EndpointAddress("net.tcp://" + host + ":" + port + "/" + typeof(T).Name);
			Channel = new ChannelFactory<T>(binding, address).CreateChannel();
		}
}
}
