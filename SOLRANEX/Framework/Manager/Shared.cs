/*
 * Holds nested types shared by the log writers: SaveData carries one pending write from a
 * CubeLogManager writer to SaveDataInFile, MassageQueueType and LogType label messages sent to
 * MessageQueueLogs, and two refund enums give fixed numbers to stages and statuses.
 */
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Net.Mail;
using Common.Constants;
using Framework.Manager;
using Common.DbPropertyLayer;
using SOLRANEX.DBHelper;
using RestSharp;
using Newtonsoft.Json;
using Common.Constants.Resources;
using System.ServiceModel.Channels;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using Framework.Definitions;
using SOLRANEX.Utilities;
using SOLRANEX.Security;
using System.Web.Configuration;
using System.Web;
using System.Runtime.CompilerServices;

namespace Framework.Manager
{
    public static class Shared
    {
        #region Constructor
        #endregion

        /// <summary>
        /// Filled by a writer and read by SaveDataInFile: FilePath and MyFile come from
        /// CreateFolderAndFile, Path is where a rolled-over file is created and Textpath the name
        /// part of that file.
        /// </summary>
        public class SaveData
        {
            public string Data { get; set; }
            public string FilePath { get; set; }
            /// <summary>
            /// Compared in bytes with the current file length; at or above it a new file is
            /// started.
            /// </summary>
            public int SizeOfFileToSaveLogs { get; set; }
            public FileInfo MyFile { get; set; }
            public string Textpath { get; set; }
            public string Path { get; set; }
            public bool EnableMSMQ { get; set; }
            /// <summary>
            /// When true, Data is written as given, with no bracket stripping or separating comma.
            /// </summary>
            public bool EnableTask{get;set;}
            public MassageQueueType massageQueueType { get; set; }
        }
        
        /// <summary>
        /// Tells the queue which writer produced a message.
        /// </summary>
        public enum MassageQueueType
        {
            LogException=1,
            LogCommunicationMessage=2,
            LogMessage=3
        }

        #region PaymoPayRefund
        public enum MomoPayRefundStageEnum
        {
            Authorize = 1,
            GetToken =2,
            MomoRefund=3,
            GetRefundStatus=4,
            ConfirmRefund=5,
            Transfer=6,
            CheckTransferFromOVAToConsumer = 7,
            RefundCard=8,
            TransferFromOVAToMerchant = 9,
            CheckTransferFromOVAToMerchant = 10,
            R2pMerchantToOVA = 11,
            CheckR2pMerchantToOVA = 12
        }

        public enum MomoPayRefundStatusEnum
        {
            Success = 1,
            Failed = 2,
            ReRun=3,
            SendAnotherR2p=4,
            BalanceIncreased = 5
        }
        #endregion

        /// <summary>
        /// CubeLogManager passes writing for every message it queues.
        /// </summary>
        public enum LogType
        {
            writing=1,
            reading=2
        }
    }
}
