/*
 * Keeps one TCP link per host object, opened on demand and guarded by a single lock so that one
 * request and its answer are never interleaved with another. A send writes the request bytes
 * behind a length prefix chosen by MessageFormat and MessageLengthHeaderSize. It reads the answer
 * frame back the same way and hands the bytes to MessageFactory to be parsed. Any failure during
 * an exchange closes the link, after which SendMessage reconnects and SendMessageOnConnected
 * refuses.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Text;
using Common.Constants;
using Common.Exceptions;
using Common.Message.IntegrationMessages;
using Framework.Manager;
using SOLRANEX.ISOEngine;

namespace SOLRANEX.HostsCommunicatorEngine
{
    /// <summary>
    /// Talks ISO 8583 to a bank host over TCP (TLS when IsSSLEnabled): each request is written as one
    /// frame with the length prefix the host record says, the answer frame is read back and parsed in
    /// the layout of the host's MessageFormat. One exchange at a time per host; the link stays open
    /// until Disconnect.
    /// </summary>
    public class IsoHostsCommunicator : HostsCommunicatorWithVariables
    {
        /// <summary>
        /// Guards client and stream. SendMessage calls Connect while already holding this lock,
        /// which works because a C# lock is reentrant on the same thread.
        /// </summary>
        private readonly object sync = new object();
        private TcpClient client;
        private Stream stream;

        public bool IsConnected
        {
            // TcpClient.Connected reflects the last socket I/O, so a link the host dropped quietly
            // can still read as connected until a read or write fails.
            get { return client != null && client.Connected && stream != null; }
        }

        public override bool Connect()
        {
            lock (sync)
            {
                if (IsConnected) return true;
                // Any half-open leftover is closed before a new link is made.
                CloseLink();
                if (string.IsNullOrWhiteSpace(ServerIP) || ServerPort <= 0)
                    throw new SOLRANEXSystemException(string.Format("Host {0} has no address", HostID));

                // Read and write timeouts are in milliseconds; NoDelay sends small ISO frames at
                // once instead of holding them back to batch.
                var tcp = new TcpClient { ReceiveTimeout = ReadTimeout, SendTimeout = WriteTimeout, NoDelay = true };
                var connecting = tcp.BeginConnect(ServerIP.Trim(), ServerPort, null, null);
                // BeginConnect with a wait bounds the connect attempt by ConnectionTimeout in
                // milliseconds, which a plain TcpClient.Connect does not offer.
                if (!connecting.AsyncWaitHandle.WaitOne(ConnectionTimeout))
                {
                    tcp.Close();
                    throw new TimeoutException(string.Format("Host {0} ({1}:{2}) did not accept the connection", HostID, ServerIP, ServerPort));
                }
                // EndConnect throws any socket error the connect attempt met, such as a refused
                // port.
                tcp.EndConnect(connecting);

                Stream s = tcp.GetStream();
                if (IsSSLEnabled)
                {
                    // The server certificate is checked by the default rules against the trimmed
                    // ServerIP as host name.
                    var ssl = new SslStream(s, false);
                    ssl.AuthenticateAsClient(ServerIP.Trim());
                    s = ssl;
                }
                // Timeouts are set again on the final stream, because with SSL the wrapper is what
                // reads and writes.
                s.ReadTimeout = ReadTimeout;
                s.WriteTimeout = WriteTimeout;
                client = tcp;
                stream = s;
                LogManager.LogMessage(string.Format("Connected to host {0} {1}:{2}", HostID, ServerIP, ServerPort), SeverityLevel.Info, LogCategory.HostCommunication);
                return true;
            }
        }

        public override bool Disconnect()
        {
            lock (sync)
            {
                CloseLink();
                return true;
            }
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message)
        {
            lock (sync)
            {
                // A link that is down is opened here. A missing address or a connect timeout
                // throws before the try, so that failure is neither logged by this method nor
                // followed by CloseLink.
                if (!IsConnected) Connect();
                try
                {
                    return Exchange(Message);
                }
                catch (Exception ex)
                {
                    // a link that failed mid-exchange is not reused
                    CloseLink();
                    LogException(ex);
                    throw;
                }
            }
        }

        public override ExternalCYDARELResponseBase SendMessage(ExternalCYDARELRequestBase Message)
        {
            throw new NotSupportedException("An ISO host does not take CYDAREL requests");
        }

        public override ExternalResponseBase SendMessage(ExternalRequestBase Message, AdditionalConfigurations additionalConfigurations)
        {
            // Extra configuration is not used by an ISO host.
            return SendMessage(Message);
        }

        public override ExternalResponseBase SendMessageOnConnected(ExternalRequestBase Message)
        {
            lock (sync)
            {
                // Unlike SendMessage, this never reconnects.
                if (!IsConnected)
                    throw new SOLRANEXSystemException(string.Format("Host {0} is not connected", HostID));
                try
                {
                    return Exchange(Message);
                }
                catch (Exception ex)
                {
                    CloseLink();
                    LogException(ex);
                    throw;
                }
            }
        }

        private ExternalResponseBase Exchange(ExternalRequestBase message)
        {
            byte[] payload = Payload(message);
            WriteFrame(payload);
            byte[] answer = ReadFrame();
            // The parser is picked by the host's MessageFormat, and it gets the answer bytes
            // without their length prefix.
            return MessageFactory.Instance.ParseMessage(answer, MessageFormat);
        }

        private static byte[] Payload(ExternalRequestBase message)
        {
            var iso = message as IsoMessageReq;
            if (iso != null)
            {
                // Prebuilt bytes win over the ISO string.
                if (iso.MessageBuffer != null) return iso.MessageBuffer;
                // Code page 28591 (Latin-1) maps each character from 0 to 255 to one byte of the
                // same value, so the string's characters go out unchanged.
                if (iso.ISO != null) return Encoding.GetEncoding(28591).GetBytes(iso.ISO);
            }
            // Any other request type, or an IsoMessageReq with neither bytes nor text, is rejected
            // before anything is written.
            throw new ArgumentException("An ISO host takes an IsoMessageReq with the message bytes", "Message");
        }

        /// <summary>
        /// Hosts whose frames start with the message length as 4 hex characters and a backslash
        /// (their adapters write it in the ISO header).
        /// </summary>
        private bool HexLengthFrames
        {
            get
            {
                return MessageFormat == MessageFormat.SYRINEX || MessageFormat == MessageFormat.NPS
                    || MessageFormat == MessageFormat.MADA || MessageFormat == MessageFormat.SelreliaBankNew;
            }
        }

        /// <summary>
        /// Size of the binary length in front of each frame (EBS always 2).
        /// </summary>
        private int BinaryLengthSize
        {
            // A non-EBS format whose header size is not 2 gives 0 here, which leaves WriteFrame
            // and ReadFrame to the 4-digit case or to no prefix at all.
            get { return MessageFormat == MessageFormat.EBS ? 2 : MessageLengthHeaderSize == 2 ? 2 : 0; }
        }

        private void WriteFrame(byte[] payload)
        {
            byte[] prefix = new byte[0];
            if (HexLengthFrames)
            {
                // No second length is added when the payload already starts with one. For example,
                // a bare 300-byte payload gets the prefix "012C\".
                if (!CarriesHexLength(payload))
                    prefix = Encoding.ASCII.GetBytes(payload.Length.ToString("X4") + "\\");
            }
            else if (BinaryLengthSize == 2)
            {
                // The first two bytes count as a big-endian length already present when they equal
                // the rest of the payload. For example, 0x01 0x2C followed by 300 bytes is sent as
                // it is.
                bool carried = payload.Length >= 2 && ((payload[0] << 8) | payload[1]) == payload.Length - 2;
                if (!carried)
                {
                    if (payload.Length > 0xFFFF) throw new InvalidOperationException("ISO message too long for a 2-byte length");
                    // Big-endian: a 300-byte payload gets 0x01 0x2C.
                    prefix = new[] { (byte)(payload.Length >> 8), (byte)payload.Length };
                }
            }
            else if (MessageLengthHeaderSize == 4)
                prefix = Encoding.ASCII.GetBytes(payload.Length.ToString("0000", CultureInfo.InvariantCulture));
            // For 4-digit headers an 85-byte payload goes out behind ASCII "0085"; with no known
            // header size the payload is written bare behind the empty prefix.
            stream.Write(prefix, 0, prefix.Length);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        /// <summary>
        /// True when the adapter already wrote the 4 hex characters of the length and the backslash.
        /// </summary>
        private static bool CarriesHexLength(byte[] payload)
        {
            // Needs the backslash at index 4 and hex digits that match the rest exactly; "0010\"
            // followed by 16 bytes counts as carried.
            if (payload.Length < 5 || payload[4] != (byte)'\\') return false;
            int length;
            return int.TryParse(Encoding.ASCII.GetString(payload, 0, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out length)
                   && length == payload.Length - 5;
        }

        private byte[] ReadFrame()
        {
            int length;
            if (HexLengthFrames)
            {
                string hex = Encoding.ASCII.GetString(ReadExactly(4));
                // A non-hex prefix throws FormatException, and the send methods then close the
                // link.
                length = int.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                ReadExactly(1); // the backslash after the length
            }
            else if (BinaryLengthSize == 2)
            {
                byte[] b = ReadExactly(2);
                // Big-endian, as written: 0x01 0x2C means 300 payload bytes follow.
                length = (b[0] << 8) | b[1];
            }
            else if (MessageLengthHeaderSize == 4)
                length = int.Parse(Encoding.ASCII.GetString(ReadExactly(4)), CultureInfo.InvariantCulture);
            else
                return ReadAvailable();
            // The returned bytes do not include the prefix.
            return ReadExactly(length);
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buf = new byte[count];
            int read = 0;
            // Stream.Read may return fewer bytes than asked, so this loops until the frame is
            // complete; a read of zero means the host closed the link.
            while (read < count)
            {
                int n = stream.Read(buf, read, count - read);
                if (n <= 0) throw new IOException(string.Format("Host {0} closed the connection", HostID));
                read += n;
            }
            return buf;
        }

        /// <summary>
        /// Without a length prefix the answer is what the host sends in one go.
        /// </summary>
        private byte[] ReadAvailable()
        {
            var ms = new MemoryStream();
            byte[] buf = new byte[8192];
            // The first read waits up to ReadTimeout for data; the reads after it go on only while
            // the socket already holds bytes.
            int n = stream.Read(buf, 0, buf.Length);
            if (n <= 0) throw new IOException(string.Format("Host {0} closed the connection", HostID));
            ms.Write(buf, 0, n);
            while (client.Available > 0 && (n = stream.Read(buf, 0, buf.Length)) > 0) ms.Write(buf, 0, n);
            return ms.ToArray();
        }

        private void CloseLink()
        {
            try
            {
                // Errors while closing are swallowed so that a broken link can always be cleared.
                if (stream != null) stream.Dispose();
                if (client != null) client.Close();
            }
            catch (Exception)
            {
                // closing a broken link
            }
            // The fields are nulled even when closing failed, so IsConnected turns false and the
            // next SendMessage reconnects.
            stream = null;
            client = null;
        }
    }
}
