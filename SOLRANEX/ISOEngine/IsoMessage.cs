using System.Collections.Generic;
using System.Linq;
using Common.Constants;
using Common.Message.IntegrationMessages;

namespace SOLRANEX.ISOEngine
{
    /// <summary>
    /// An ISO 8583 message: header, message type (MTI, held as the hex number it reads as: 0x0200, 0x1200)
    /// and its fields by number. Built by MessageFactory for a MessageFormat, whose layout writes it
    /// (GetBytes) and reads it back (MessageFactory.ParseMessage).
    /// </summary>
    public class IsoMessage : ExternalResponseBase
    {
        /// <summary>
        /// The fields present, by number, in ascending order.
        /// </summary>
        public SortedDictionary<int, IsoValue> fieldsList = new SortedDictionary<int, IsoValue>();

        /// <summary>
        /// Null until the layout constructor sets it or CurrentLayout first resolves it.
        /// </summary>
        internal IsoMessageLayout Layout { get; set; }

        public IsoMessage()
        {
            // The header starts empty rather than null.
            IsoHeader = string.Empty;
        }

        internal IsoMessage(IsoMessageLayout layout) : this()
        {
            Layout = layout;
            // MessageFormat follows the layout so the two agree from the start.
            MessageFormat = layout.Format;
        }

        /// <summary>
        /// Message type indicator as a number (0x0200 for "0200").
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// Message type indicator as its four digits.
        /// </summary>
        public string TypeStr
        {
            // Hex formatting reads the MTI's digits back: 0x0200 gives "0200" and 0x1210 gives
            // "1210"; a value above 0xFFFF gives more than four characters.
            get { return Type.ToString("X4"); }
        }

        public string IsoHeader { get; set; }

        /// <summary>
        /// The format (layout) the message was built or read in.
        /// </summary>
        public MessageFormat MessageFormat { get; set; }

        public bool HasField(int index)
        {
            IsoValue v;
            // A field stored with a null value counts as absent here, although GetField still
            // returns it; empty text counts as present until CleanUpFields removes it.
            return fieldsList.TryGetValue(index, out v) && v != null && v.Value != null;
        }

        public IsoValue GetField(int index)
        {
            IsoValue v;
            // A missing field gives null rather than throwing.
            return fieldsList.TryGetValue(index, out v) ? v : null;
        }

        public IsoValue GetField(ISOFields field)
        {
            return GetField((int)field);
        }

        public object GetObjectValue(int index)
        {
            IsoValue v = GetField(index);
            return v == null ? null : v.Value;
        }

        public object GetObjectValue(ISOFields field)
        {
            return GetObjectValue((int)field);
        }

        public void SetField(int index, IsoValue value)
        {
            // Setting null removes the field instead of storing a null entry.
            if (value == null)
                fieldsList.Remove(index);
            else
                fieldsList[index] = value;
        }

        public void SetValue(int index, object value, IsoType type, int length)
        {
            if (value == null)
                fieldsList.Remove(index);
            else
                fieldsList[index] = new IsoValue(type, value, length);
        }

        /// <summary>
        /// Removes the fields that were set without a value (null, empty text or no bytes), so they
        /// are neither flagged in the bitmap nor written.
        /// </summary>
        public void CleanUpFields()
        {
            // Keys are collected into a list first, since removing from a SortedDictionary while
            // enumerating it throws.
            var empty = fieldsList.Where(f => f.Value == null || f.Value.Value == null
                                              || (f.Value.Value is string && ((string)f.Value.Value).Length == 0)
                                              || (f.Value.Value is byte[] && ((byte[])f.Value.Value).Length == 0))
                                  .Select(f => f.Key).ToList();
            foreach (int key in empty) fieldsList.Remove(key);
        }

        internal IsoMessageLayout CurrentLayout()
        {
            // The layout is resolved once and kept; changing MessageFormat afterwards doesn't
            // change it.
            if (Layout == null) Layout = MessageFactory.Instance.GetLayout(MessageFormat);
            return Layout.For(Type);
        }

        /// <summary>
        /// The message as it goes on the wire (header, MTI, bitmap, fields; no length prefix).
        /// </summary>
        public byte[] GetBytes()
        {
            return CurrentLayout().Write(this);
        }

        /// <summary>
        /// The message as text: the characters of an ASCII layout, the hex image of a binary one.
        /// </summary>
        public override string ToString()
        {
            // Writes the whole message again on each call, as GetBytes does.
            IsoMessageLayout layout = CurrentLayout();
            byte[] bytes = layout.Write(this);
            if (layout.Binary)
                return layout.TextPrefix + IsoValue.BytesToHex(bytes);
            return IsoMessageLayout.Latin1.GetString(bytes);
        }
    }
}
