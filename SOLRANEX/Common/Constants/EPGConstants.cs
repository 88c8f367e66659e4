namespace Common.Constants
{
    /// <summary>
    /// Constants of the EPG (e-payment gateway) integration.
    /// </summary>
    public static class EPGConstants
    {
        /// <summary>The EPG operation a Cube transaction is sent as.</summary>
        public enum TrasnactionType
        {
            /// <summary>Authorization of a card (POS or web without 3-D Secure).</summary>
            VP = 1,
            /// <summary>Registration of a web payment (3-D Secure page).</summary>
            SL = 2,
            /// <summary>Registration of an authorization only.</summary>
            AU = 3,
            /// <summary>Finalization of a registered payment.</summary>
            FF = 4,
            /// <summary>Capture of an authorization.</summary>
            CE = 5,
            /// <summary>Refund.</summary>
            RF = 6,
            /// <summary>Reversal.</summary>
            RV = 7,
            /// <summary>Query of a transaction's status.</summary>
            QT = 8
        }
    }
}
