/*
 * Holds one network adapter's name, description, address, interface type, speed and profile as a
 * plain value; the constructor copies its arguments into the fields in order.
 */
namespace SConsole.Struct
{
    public struct NetworkAdapterInfo
    {
        public string strName;
        public string strDesc;
        public string strIPAddress;
        public string strNetworkInterfaceType;
        public long NetworkSpeed;
        public string strProfile;

        public NetworkAdapterInfo(string name, string desc, string ip, string type, long speed, string profile)
        {
            this.strName = name;
            this.strDesc = desc;
            this.strIPAddress = ip;
            this.strNetworkInterfaceType = type;
            this.NetworkSpeed = speed;
            this.strProfile = profile;
        }
    }
}
