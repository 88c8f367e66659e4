using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Common.Constants;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// Builds, fills and reads ISO 8583 messages in the layout of each MessageFormat (IsoMessageLayouts).
    /// </summary>
    public class MessageFactory
    {
        /// <summary>
        /// One shared factory, so each format's layout is built once for the whole process.
        /// </summary>
        private static readonly MessageFactory instance = new MessageFactory();

        private readonly ConcurrentDictionary<MessageFormat, IsoMessageLayout> layouts = new ConcurrentDictionary<MessageFormat, IsoMessageLayout>();

        public static MessageFactory Instance
        {
            get { return instance; }
        }

        private MessageFactory()
        {
        }

        public IsoMessageLayout GetLayout(MessageFormat format)
        {
            // Under contention GetOrAdd may run Create more than once, but only one layout is kept
            // and returned.
            return layouts.GetOrAdd(format, IsoMessageLayouts.Create);
        }

        /// <summary>
        /// A new message of the given type (the MTI read as hex: 0x0200) in the layout of format, carrying
        /// the layout's header. assignDate sets the transmission date and time (field 7) to now (UTC).
        /// </summary>
        public IsoMessage NewMessage(MessageFormat format, int type, bool assignDate = false)
        {
            IsoMessageLayout layout = GetLayout(format).For(type);
            var message = new IsoMessage(layout) { Type = type, IsoHeader = layout.IsoHeader };
            if (assignDate)
                SetMessageFieldValue(message, 7, DateTime.UtcNow.ToString("MMddHHmmss", CultureInfo.InvariantCulture));
            return message;
        }

        public void SetMessageFieldValue(IsoMessage message, ISOFields field, object value, bool binaryData = false)
        {
            SetMessageFieldValue(message, (int)field, value, binaryData);
        }

        /// <summary>
        /// Sets field number of message to value (text, digits or bytes), typed by the message's layout.
        /// binaryData: the string carries raw bytes, one character per byte. A null value removes the field.
        /// </summary>
        public void SetMessageFieldValue(IsoMessage message, int field, object value, bool binaryData = false)
        {
            if (message == null) throw new ArgumentNullException("message");
            // Field 1, the secondary bitmap in ISO 8583, can't be set by hand.
            if (field < 2 || field > 128) throw new ArgumentOutOfRangeException("field", field, "ISO 8583 fields are numbered 2 to 128");
            if (value == null)
            {
                // null removes the field rather than storing an empty value.
                message.fieldsList.Remove(field);
                return;
            }
            if (binaryData && value is string)
                value = IsoMessageLayout.Latin1.GetBytes((string)value);

            // Type and length always come from the layout, never from the value passed.
            IsoFieldTemplate template = message.CurrentLayout().GetTemplate(field);
            message.SetValue(field, value, template.Type, template.Length);
        }

        /// <summary>
        /// Reads a message of the given format from buf. hasLengthPrefix: buf starts with the frame length
        /// (2 bytes, binary) that is skipped.
        /// </summary>
        public IsoMessage ParseMessage(byte[] buf, MessageFormat format, bool hasLengthPrefix = false)
        {
            if (buf == null) throw new ArgumentNullException("buf");
            IsoMessageLayout layout = GetLayout(format);
            int offset = hasLengthPrefix ? 2 : 0;
            // Anything shorter than the prefix, the header and 4 more bytes is rejected before
            // Read is tried.
            if (buf.Length < offset + layout.HeaderLength + 4)
                throw new InvalidDataException("ISO message too short: " + buf.Length + " bytes");
            return layout.Read(buf, offset);
        }

        /// <summary>
        /// Splits a structured field into its subfields (identifier of 4 characters, 3-digit length, value).
        /// </summary>
        public List<SubField> ParseSubFieldList(string data)
        {
            var list = new List<SubField>();
            if (string.IsNullOrEmpty(data)) return list;
            int pos = 0;
            // A tail of fewer than 7 characters is ignored. "ABCD003xyz" gives one subfield, ABCD
            // = "xyz".
            while (pos + 7 <= data.Length)
            {
                string id = data.Substring(pos, 4);
                int len;
                // NumberStyles.None accepts only digits, so " 12" or "-01" as a length throws.
                if (!int.TryParse(data.Substring(pos + 4, 3), NumberStyles.None, CultureInfo.InvariantCulture, out len)
                    || pos + 7 + len > data.Length)
                    throw new FormatException("Malformed subfield at position " + pos);
                list.Add(new SubField(id, data.Substring(pos + 7, len)));
                pos += 7 + len;
            }
            return list;
        }

        /// <summary>
        /// Joins subfields into a structured field (the inverse of ParseSubFieldList).
        /// </summary>
        public string BuildSubFieldList(IEnumerable<SubField> subFields)
        {
            var sb = new StringBuilder();
            // Each SubField writes its own id, length and value; a null list throws.
            foreach (var s in subFields) sb.Append(s);
            return sb.ToString();
        }
    }
}
