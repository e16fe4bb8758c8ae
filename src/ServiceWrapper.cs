using System.ServiceModel;

namespace KactusDiscovery
{
/// <summary>
/// Opens the net.tcp channel to the application server: valueA is its host name or address and
/// valueB its TCP port. The proxy implements IClientChannel.
/// </summary>
public class ServiceWrapper<T> {
		public T Channel { get; private set; }

		public ServiceWrapper(string valueA, string valueB) {
			NetTcpBinding binding = new NetTcpBinding(SecurityMode.None);
			EndpointAddress address = new EndpointAddress("net.tcp://" + valueA + ":" + valueB + "/" + typeof(T).Name);
			Channel = new ChannelFactory<T>(binding, address).CreateChannel();
		}
}
}
