namespace SConsole.Enum
{
    /// <summary>
    /// Which side ended a connection, stored in the client's DisconnectType value; the
    /// DisconnectInfo value then holds a client or server reason code.
    /// </summary>
    public enum spacedeskDisconnectType
    {
        Client = 0,
        Server = 1,
        ConnectionLoss = 2,
        ConnectionTimeOut = 3
    }
}
