/*
 * A CYDAREL account record: its merchant id, two key strings, web and digital QR terminal ids,
 * flags for mVisa, Meeza Digital and digital QR, a deleted flag and a creation time.
 */
using System;

namespace Common.DbPropertyLayer
{
    public class CYDARELAccountData
    {
        public virtual long Id { get; set; }

        public virtual string CYDARELMerchantId { get; set; }

        public virtual string SecretKey { get; set; }

        public virtual string SecureKeyForCYDAREL { get; set; }

        public virtual string WebTerminalId { get; set; }

        public virtual string DigitalQRTerminalId { get; set; }

        public virtual bool IsmVisaEnabled { get; set; }

        public virtual bool IsMeezaDigitalEnabled { get; set; }

        public virtual bool IsDigitalQR { get; set; }

        public virtual bool IsDeleted { get; set; }

        public virtual DateTime CreationDate { get; set; }

        /// <summary>
        /// A further merchant id string kept apart from CYDARELMerchantId.
        /// </summary>
        public virtual string MerchantIdTahweel { get; set; }
    }
}
