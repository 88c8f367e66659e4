/*
 * Tests the SYRINEX ISO 8583 adapter and the EMV tag parser without a server. One test turns a
 * sale request into a framed wire message, parses it back, and compares each field and the
 * filtered chip data. Another feeds nested, multi-byte-tag and long-length TLV data to
 * EMVInfoPlainWrapper. A theory builds host responses and checks the internal action codes the
 * adapter maps them to.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using Common.Constants;
using Common.Message.CubeMessages;
using Common.Message.IntegrationMessages;
using SOLRANEX.Adapters;
using SOLRANEX.ISOEngine;
using SOLRANEX.TLVParser;
using Xunit;

namespace SOLRANEX.Tests
{
    public class IsoAdapterTests
    {
        // Chip data as a terminal sends it: AID, label, cardholder name, track 2 equivalent, PAN sequence number,
        // CVM results (signature), amount, cryptogram, AIP, TVR, date, type and currency.
        private const string ChipData =
            "4F07A0000000031010" + "500456495341" + "5F200A534D4954482F4A4F484E" + "57104761739001010119D25122011143804F"
            + "5F340101" + "9F34031E0300" + "9F0206000000001500" + "9F26081122334455667788" + "82025C00"
            + "95050000000000" + "9A03240305" + "9C0100" + "5F2A020818";

        private static string Latin1(byte[] bytes, int offset, int count)
        {
            // A single-byte encoding maps each byte to one character, so character offsets stay
            // byte offsets in the frame.
            return Encoding.GetEncoding(28591).GetString(bytes, offset, count);
        }

        [Fact]
        public void SYRINEX_sale_request_is_framed_packed_and_parsed_back_to_its_fields()
        {
            // OrgTranDate feeds field 7 as MMddHHmmss and field 12 as yyMMddHHmmss. The trace
            // number 123 is padded to 000123, and the amount to twelve digits.
            var sale = new ExecuteTransactionReq
            {
                MessageTypeID = "1200",
                ProcessingCode = "000000",
                AmountTrxn = "1500",
                SystemTraceNr = "123",
                POSEntryMode = "051",
                DateExpiration = "2512",
                Track2Data = "4761739001010119=25122011143804",
                ICCardSystemRelatedData = ChipData,
                AcquirerTerminalId = "TID00001",
                AcquiringInstID = "MID000000000001",
                CurrencyCodeTrxn = "818",
                OrgTranDate = new DateTime(2024, 3, 5, 15, 4, 9)
            };

            var request = (IsoMessageReq)new SYRINEXMessagesAdapter().ConvertToExternalRequest(sale, MessageFormat.SYRINEX);
            // The full frame. For example, a 300-byte frame starts with 0127, the hex count of the
            // 295 bytes after the four length characters and the backslash.
            byte[] wire = request.MessageBuffer;

            // frame: the length of the rest as 4 hex characters and a backslash, then MTI and the bitmap as hex text
            Assert.Equal(wire.Length - 5, int.Parse(Latin1(wire, 0, 4), NumberStyles.HexNumber));
            Assert.Equal("\\1200", Latin1(wire, 4, 5));
            // This bitmap must agree with the field numbers listed after parsing.
            Assert.Equal("7234050928908200", Latin1(wire, 9, 16));

            // Skipping five bytes drops the length and the backslash, so parsing starts at the
            // MTI.
            IsoMessage parsed = MessageFactory.Instance.ParseMessage(wire.Skip(5).ToArray(), MessageFormat.SYRINEX);
            // The message type is the MTI's digits read as hex, 0x1200.
            Assert.Equal(0x1200, parsed.Type);
            // Keys come back in ascending order. They include fields such as 24, 29, 37 and 44,
            // which no request property sets directly.
            Assert.Equal(new[] { 2, 3, 4, 7, 11, 12, 14, 22, 24, 29, 32, 35, 37, 41, 44, 49, 55 }, parsed.fieldsList.Keys.ToArray());
            Assert.Equal("4761739001010119", parsed.GetObjectValue(2));
            Assert.Equal("000000", parsed.GetObjectValue(3));
            Assert.Equal("000000001500", parsed.GetObjectValue(4));
            Assert.Equal("0305150409", parsed.GetObjectValue(7));
            Assert.Equal("000123", parsed.GetObjectValue(11));
            Assert.Equal("240305150409", parsed.GetObjectValue(12));
            Assert.Equal("2512", parsed.GetObjectValue(14));
            Assert.Equal("560101511346101", parsed.GetObjectValue(22));
            Assert.Equal("200", parsed.GetObjectValue(24));
            Assert.Equal("MID000000000001", parsed.GetObjectValue(32));
            Assert.Equal("4761739001010119=25122011143804", parsed.GetObjectValue(35));
            // The retrieval reference ends in the padded trace number 000123.
            Assert.Equal("406515000123", parsed.GetObjectValue(37));
            Assert.Equal("TID00001", parsed.GetObjectValue(41));
            Assert.Equal("\u00F0\u0000\u0015\u0080\u0000TID00001000123     ", parsed.GetObjectValue(44));
            Assert.Equal("818", parsed.GetObjectValue(49));

            // field 55: the host's FF20 template holding only the tags it accepts, in the terminal's order
            string allowed = "4F07A0000000031010" + "5F340101" + "9F34031E0300" + "9F0206000000001500" + "9F26081122334455667788"
                + "82025C00" + "95050000000000" + "9A03240305" + "9C0100" + "5F2A020818";
            // Tags 50, 5F20 and 57 are left out of the template. Its length is half the hex length
            // of allowed, written as two hex digits after 81, the one-byte long-length form.
            Assert.Equal("FF2081" + (allowed.Length / 2).ToString("X2") + allowed, IsoValue.BytesToHex((byte[])parsed.GetObjectValue(55)));

            // the card details the adapter read from the chip data
            Assert.Equal("SMITH/JOHN", sale.CardHolderName);
            Assert.Equal("A0000000031010", sale.ApplicationID);
            Assert.Equal("VISA", sale.ApplicationLabel);
            Assert.True(sale.SignatureRequired);
        }

        [Fact]
        public void EMV_data_opens_templates_and_reads_multi_byte_tags_and_long_lengths()
        {
            // 130 bytes of AB, so the 9F10 length needs the long form 81 82, since 0x82 is 130.
            string issuerData = string.Concat(Enumerable.Repeat("AB", 130));
            string template = "5F2A020818" + "57104761739001010119D25122011143804F" + "5F340101" + "9F3403420300"
                + "9F108182" + issuerData + "8407A0000000041010" + "9F120A4D415354455243415244" + "50024D43";
            var emv = new EMVInfoPlainWrapper();
            // The template is 193 bytes, so the prefix reads 7081C1. A 00 byte comes before it and
            // tag 99 after it. The parser must open 70 rather than listing it.
            emv.LoadData("00" + "7081" + (template.Length / 2).ToString("X2") + template + "99081234567890ABCDEF");

            Assert.DoesNotContain(emv.ExtractedTLVList, t => t.TagStr == "70");
            // GetTag returns the value as hex, which keeps the leading zero in 0818.
            Assert.Equal("0818", emv.GetTag("5F2A").Value);
            Assert.Equal(issuerData, emv.GetTag("9F10").Value);
            // The D separator in tag 57 becomes =, and the trailing F pad is dropped.
            Assert.Equal("4761739001010119=25122011143804", emv.Track2Data);
            // The sequence number 01 from 5F34 is padded to three digits.
            Assert.Equal("001", emv.CardSeqNum);
            Assert.Equal("A0000000041010", emv.ApplicationID);
            Assert.Equal("MASTERCARD", emv.ApplicationName);
            Assert.Equal("MC", emv.ApplicationLabel);
            Assert.Equal("1234567890ABCDEF", emv.OnlinePinBlock);
            Assert.False(emv.SignatureRequired);
        }

        [Theory]
        [InlineData("000", "00")]
        [InlineData("116", "51")]
        public void SYRINEX_response_maps_the_host_action_code_to_the_internal_one(string hostCode, string actionCode)
        {
            // The response is built, serialized and parsed again, so the adapter sees a message as
            // it would arrive from the host.
            IsoMessage answer = MessageFactory.Instance.NewMessage(MessageFormat.SYRINEX, 0x1210);
            MessageFactory.Instance.SetMessageFieldValue(answer, 3, "000000");
            MessageFactory.Instance.SetMessageFieldValue(answer, 4, "000000001500");
            MessageFactory.Instance.SetMessageFieldValue(answer, 11, "000123");
            MessageFactory.Instance.SetMessageFieldValue(answer, 37, "406515000123");
            MessageFactory.Instance.SetMessageFieldValue(answer, 39, hostCode);
            IsoMessage received = MessageFactory.Instance.ParseMessage(answer.GetBytes(), MessageFormat.SYRINEX);

            var response = new ExecuteTransactionRes();
            // Host code 000 maps to 00 and 116 to 51. ActionCode and TxnResponseCode both carry
            // the mapped value.
            new SYRINEXMessagesAdapter().ConvertFromExternalResponse(received, response);

            Assert.Equal("1210", response.MessageTypeID);
            Assert.Equal(actionCode, response.ActionCode);
            Assert.Equal(actionCode, response.TxnResponseCode);
            Assert.Equal("000000001500", response.AmountTrxn);
            Assert.Equal("406515000123", response.RetrievalRefNr);
        }
    }
}
