using System.ServiceModel;

namespace KactusDiscovery
{
    public class ServiceWrapper<T>
    {
        public T Channel { get; private set; }

        public ServiceWrapper(string server, string port)
        {
            // net.tcp: the Kactus contracts require sessions
            string name = typeof(T).Name;
            // The endpoint path is the contract name without its leading I, so IKNmTipsiWCF gives
            // KNmTipsiWCF.
            if (name.StartsWith("I")) name = name.Substring(1);
            var address = new EndpointAddress(string.Format("net.tcp://{0}:{1}/{2}", server, port, name));
            Channel = new ChannelFactory<T>(new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }
    }
}
