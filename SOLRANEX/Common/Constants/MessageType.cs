namespace Common.Constants
{
    /// <summary>
    /// Communication message type of a host (CommunicationMessageType): how the middleware talks to it.
    /// ISO/Socket/DSL/Parlant/HSM: ISO 8583 frames over TCP; Http/WebRequest/SOAP: HTTP.
    /// Client: the middleware connects to the host; Server: the host is played locally (no connection).
    /// </summary>
    public enum MessageType
    {
        ISO = 1,
        Http = 2,
        WebRequest = 3,
        SOAP = 4,
        DSL = 5,
        Socket = 6,
        Parlant = 7,
        /// <summary>
        /// ParlantDSL is its own value; these are not flags, so 7 | 5 does not give 8.
        /// </summary>
        ParlantDSL = 8,
        HSMCommuncations = 9,
        Client = 10,
        Server = 11
    }
}
