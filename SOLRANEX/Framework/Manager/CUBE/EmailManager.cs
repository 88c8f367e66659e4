/*
 * Moves log text through local private MSMQ queues instead of writing files directly. SendMessage
 * posts a body to the queue for a MassageQueueType, with the target file path as the label. Init
 * starts one background listener per queue type, and each listener drains its queue and appends
 * every body to the file named by its label. Queues are created on first use. A listener puts a
 * message back on its queue when the file is held open elsewhere, so the write is retried later,
 * and listeners only work while maintenance mode reads "false".
 */
using Common.DbPropertyLayer;
using Common.Message;
using Framework.Definitions;
using Framework.Manager.UPGSMSServiceReference;
using static Framework.Manager.Shared;
using System;
using System.IO;
using System.Messaging;
using System.Threading.Tasks;
using System.Web;
namespace Framework.Manager.CUBE
{
    public static class MessageQueueLogs
    {
        /// <summary>
        /// Prefix for the local machine's private queues; the enum name is appended, so each
        /// MassageQueueType maps to its own queue.
        /// </summary>
        private static string PublicPathQeue = @".\Private$\";

        /// <summary>
        /// Starts three endless listener tasks, one per queue type; each call adds another set of
        /// listeners on the same queues.
        /// </summary>
        public static void Init()
        {
            StartLogListner(MassageQueueType.LogException);
            StartLogListner(MassageQueueType.LogMessage);
            StartLogListner(MassageQueueType.LogCommunicationMessage);
        }

        /// <summary>
        /// Opens the queue for the type and creates it when absent, so neither senders nor
        /// listeners need the queue made beforehand.
        /// </summary>
        private static MessageQueue SetMessageQueue(MassageQueueType massageQueueType)
        {
            MessageQueue messageQueue;

            var path = PublicPathQeue + Enum.GetName(typeof(MassageQueueType), massageQueueType);

            if (MessageQueue.Exists(path))
            {
                messageQueue = new MessageQueue(path);
            }
            else
            {
                messageQueue = MessageQueue.Create(path);
            }
            return messageQueue;
        }

        /// <summary>
        /// Fire-and-forget: the send runs on the thread pool and the method returns at once, so
        /// failures only reach the trace output. The label carries the file path the listener will
        /// write to.
        /// </summary>
        public static void SendMessage(string massageBody, string path, LogType? logType, MassageQueueType massageQueueType)
        {
            Task.Run(() =>
            {

                try
                {
                    MessageQueue messageQueue = SetMessageQueue(massageQueueType);
                    Message myMessage = new Message();
                    myMessage.Body = massageBody;
                    myMessage.Label = path;
                    messageQueue.Send(myMessage);

                }
                catch (Exception exception)
                {
                    System.Diagnostics.Trace.TraceError(exception.ToString());
                }

            });
        }

        /// <summary>
        /// Never returns. It loops forever, draining the queue whenever maintenance mode is off; an
        /// error in one pass is logged and the loop goes on.
        /// </summary>
        public static void ReceiveAndSaveAllMessages(MassageQueueType massageQueueType)
        {
            while (true)
            {
                try
                {
                    var objConf = SysConfigurationManager.GetMaintenanceMode();

                    if (objConf != null && objConf.ParamValue.ToString().ToLower() == "false")
                    {

                        Message message = new Message();
                        MessageQueue messageQueue = SetMessageQueue(massageQueueType);


                        var path = PublicPathQeue + Enum.GetName(typeof(MassageQueueType), massageQueueType);

                        if (MessageQueue.Exists(path))
                        {
                            messageQueue = new MessageQueue(path);
                        }
                        // Receive blocks until a message arrives; the count check ends the inner
                        // loop once the queue is empty, so maintenance mode is read again.
                        while (messageQueue.GetAllMessages().Length > 0)
                        {
                            message = messageQueue.Receive();
                            // Send stored the body as a serialized string, so the formatter must
                            // be told to read a string back before Body is used.
                            message.Formatter = new XmlMessageFormatter(new Type[] { typeof(string) });
                            string pathToFile = message.Label.ToString();
                            string formattedLogMessage = message.Body.ToString();

                            var fileInfo = new FileInfo(pathToFile);
                            // A missing file is first created empty, so the lock check below can
                            // open it.
                            if (!File.Exists(pathToFile))
                            {
                                using (StreamWriter sw = File.CreateText(pathToFile))
                                {
                                    sw.Write(string.Empty);
                                    sw.Close();
                                }
                            }
                            else
                            {
                                // Entries in a non-empty file are separated by a comma unless the
                                // body already starts with '-' or ','. For example, a file holding
                                // "a" plus the body "b" becomes "a,b". An empty body fails on the
                                // index and falls to the outer catch, which logs it.
                                if (formattedLogMessage[0] != '-' && formattedLogMessage[0] != ',' && fileInfo.Length > 0)
                                {
                                    formattedLogMessage = ',' + formattedLogMessage;
                                }
                            }


                            var isFileLocked = IsFileLocked(fileInfo);

                            // Re-sending puts the message at the tail of the queue, so it is
                            // retried on a later pass. The re-sent message still holds the
                            // original body, so the comma rule is applied again then.
                            if (isFileLocked)
                            {
                                messageQueue.Send(message);
                            }
                            else
                            {
                                try
                                {
                                    using (StreamWriter streamWriter = File.AppendText(pathToFile))
                                    {
                                        streamWriter.Write(formattedLogMessage);
                                        streamWriter.Close();
                                        streamWriter.Dispose();
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // A write that fails after the lock check is also put back on
                                    // the queue.
                                    messageQueue.Send(message);
                                }
                            }

                        }

                    }
                }
                catch (Exception exception)
                {
                    LogManager.LogException(exception);
                }
            }

        }

        /// <summary>
        /// Runs the listener on a thread-pool task; the catch is reached only if the loop throws
        /// out, since it otherwise never ends.
        /// </summary>
        public static void StartLogListner(MassageQueueType massageQueueType)
        {
            Task.Run(() =>
            {
                try
                {
                    ReceiveAndSaveAllMessages(massageQueueType);

                }
                catch (Exception exception)
                {

                    LogManager.LogException(exception);
                }
            });
        }


        /// <summary>
        /// Treats the file as locked when it cannot be opened for exclusive read. The stream is
        /// closed at once, so a false result leaves the file free for the append.
        /// </summary>
        public static bool IsFileLocked(FileInfo file)
        {
            try
            {
                using (FileStream stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    stream.Close();
                    stream.Dispose();

                }
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }

            //file is not locked
            return false;
        }
    }

}
