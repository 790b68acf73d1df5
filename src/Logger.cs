/*
 * Writes leveled, tab-separated log lines to one of two rotating files, and falls back to the
 * Windows Application event log, or to a message box, when file logging itself fails. Callers use
 * the single Instance through Error, Warning, Info and Debug, which add caller or exception
 * details and pass the text to WriteMessage. WriteMessage filters by LogLevel, builds the line and
 * hands it to WriteToLog. WriteToLog takes syncLock, lets ManageLogFiles set up paths on first use
 * and swap files at the size limit, then appends to the current file. LogPath and AppLogSource are
 * read only during that first setup, so they must be set before the first write.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;

namespace MelreRa
{

    
    public class Logger
    {
        /// <summary>
        /// Created eagerly with the type, so Instance is never null and every caller shares one set
        /// of paths, one level and one lock.
        /// </summary>
        private static Logger _logger = new Logger();
        /// <summary>
        /// Stays false until Initialize runs; ManageLogFiles checks it on each write, so path setup
        /// happens once, lazily, inside the write lock.
        /// </summary>
        private bool _isInitialized = false;
        /// <summary>
        /// Size in bytes at which the current file is rotated; zero or less turns rotation off in
        /// ManageLogFiles.
        /// </summary>
        private int MaxLogFileSize { get; set; }
        /// <summary>
        /// Folder for the two log files; it is read only when Initialize builds the file paths, so
        /// a change after the first write has no effect until Initialize is called again.
        /// </summary>
        public string LogPath { get; set; }
        /// <summary>
        /// Used as the base of both log file names and as the event source in AppEvent.
        /// </summary>
        public string AppLogSource { get; set; }
        /// <summary>
        /// A message is kept only when its level's underlying enum value is less than or equal to
        /// this one's; see WriteMessage.
        /// </summary>
        public LoggingLevel LogLevel { get; set; }
       
        /// <summary>
        /// True when the next write must begin with the column header; it starts true and is set
        /// again after rotation and whenever a new file is created.
        /// </summary>
        private bool _writeHeader = true;
        /// <summary>
        /// Guards the file writes in WriteToLog so that lines from different threads don't
        /// interleave or race on rotation.
        /// </summary>
        object syncLock = new object();

        //logging scroll
        private string _scrollOne = string.Empty;
        /// <summary>
        /// Together with _scrollOne above, this holds one of the two rotating file paths; once
        /// Initialize has run, _currentScroll is one of the two and receives all writes.
        /// </summary>
        private string _scrollTwo = string.Empty;
        private string _currentScroll = string.Empty;

        /// <summary>
        /// When true, EventLog writes every message it gets; when false, only calls with
        /// isForceShow reach the event log. The registry debug setting in the settings cache turns
        /// it on.
        /// </summary>
        public bool enableSecondaryLoggers = false;

        /// <summary>
        /// Defaults: a rotation limit of 1048576 bytes (1 MiB), a fixed default folder and a
        /// default source name, all of which can be replaced before the first write.
        /// </summary>
        private Logger()
        {
            MaxLogFileSize = 1048576;
            LogPath = "C:\\ProgramData\\QuadaVia";
            AppLogSource = "PhishAlert";
        }

        public static Logger Instance { get { return _logger; } }
       
        /// <summary>
        /// Builds one log line and writes it. A null text becomes a placeholder, args are applied
        /// only when present, and the calling assembly's name is prefixed. For example, text "Saved
        /// {0}" with args {3} from assembly A gives "[A]::Saved 3". The line is then the level
        /// description, thread id, sortable local time, tick count and that text, joined by tabs.
        /// Any failure goes to the event log with forced display.
        /// </summary>
        private void WriteMessage(LoggingLevel loggingLevel, Assembly assembly, string text, params object[] args)
        {
            string message = "";
            try
            {
                if (loggingLevel <= LogLevel)
                {
                    string userString = string.Empty;
                    if (text == null)
                        userString = "<null>";
                    else
                        userString = text;

                    // Formatting is skipped when no args are given, so in that case text holding
                    // braces, such as exception text, is written verbatim.
                    if (args.Length > 0)
                        userString = string.Format(userString, args);

                    userString = string.Format("[{0}]::{1}", assembly.GetName().Name, userString);

                    // The readable second-resolution time and the raw tick count come from one
                    // reading, so on each line they describe the same instant.
                    DateTime currentTime = DateTime.Now;
                    message = string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                            GetEnumDescription(loggingLevel),
                                            Thread.CurrentThread.ManagedThreadId,
                                            currentTime.ToString("s"),
                                            currentTime.Ticks,
                                            userString);
                    WriteToLog(message);

                }
            } catch (Exception ex)
            {
                // The message local is still empty if the failure came before the line was built,
                // so the event entry may then carry no final message.
                EventLog("[ErrorMessage]:" + ex.Message + "\n" +
                    "[ErrorToString] : " + ex.ToString() + "\n" +
                    "[ErrorStackTrace] : " + ex.StackTrace + "\n" +
                    "[FinalMessage] : " + message, EventLogEntryType.Error, true);
            }
        }
        /// <summary>
        /// Writes to the Windows Application log under the existing .NET Runtime source with event
        /// id 1000, but only when secondary loggers are on or the caller forces it. If the event
        /// log write throws, the text is shown in an error message box instead, and a failure of
        /// that box is swallowed, so failures stop here.
        /// </summary>
        public void EventLog(string message, EventLogEntryType entryType, bool isForceShow = false)
        {
            //dump to EventLog Application
            if(enableSecondaryLoggers || isForceShow)
            {
                try
                {
                    using (EventLog myLog = new EventLog("Application"))
                    {
                        myLog.Source = ".NET Runtime";
                        myLog.WriteEntry("[PHISHALERT LOG] " + message, entryType, 1000);
                    }
                }
                catch (Exception)
                {
                    try
                    {
                        System.Windows.Forms.MessageBox.Show(message, "PhishAlert - Log Error", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    catch (Exception)
                    {
                    }
                    
                }
            }            
        }

        /// <summary>
        /// Returns the text of a DescriptionAttribute on the enum member, or the member name when
        /// it has none; a member marked [Description("X")] gives "X". A value with no single
        /// matching field, such as a combination of flags, makes GetField return null; the
        /// exception is logged and an empty string is returned.
        /// </summary>
        public string GetEnumDescription(Enum value)
        {
            string descriptionStr = "";
            try {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])value.
                GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

                descriptionStr = attributes.Length > 0 ? attributes[0].Description : value.ToString();
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex, "Enum={0}... {1}", value, value.GetType().ToString());
            }
            return descriptionStr;
        }
        /// <summary>
        /// Reporter used when a log write fails. It joins the given message with the name of the
        /// method that called this one (stack frame 1) and the original exception's message, text
        /// and trace, then passes the result to EventLog. If building those details throws, the
        /// finally still appends a placeholder line, so the message still goes out.
        /// </summary>
        private void recordIssueDueToException(Exception originalException, 
            string usrMessage, 
            EventLogEntryType evntType = EventLogEntryType.Warning,
            bool isForceShow = false)
        {
            //Issue with logging? revert back to default windows app-application-event log
            string stackDetails = "[STACK] Error in stack tracing.";
            string finalOut = usrMessage;
            try
            {
                //find the parent caller's caller methods and classes etc. and record as string
                StackFrame stackFrame = new StackTrace(true).GetFrame(1);
                stackDetails = "[" + stackFrame.GetMethod().DeclaringType.Name + ":" +
                                            stackFrame.GetMethod().Name + "] Exception Message : " + originalException.Message;

                stackDetails = stackDetails +
                    "\nException String:" + originalException.ToString() +
                    "\nException Message:" + originalException.Message +
                    "\nStackTrace : " + originalException.StackTrace;

                
            }
            catch (Exception) {  }
            finally
            {
                finalOut = finalOut + "\n" + stackDetails;
            }
            
            //dump to EventLog app
            
            EventLog(finalOut, evntType, isForceShow);
        }
        /// <summary>
        /// Appends one line to the current file under syncLock, waiting at most 500 ms for the
        /// lock. Setup and rotation run first, inside the lock, so another thread can't come
        /// between the choice of file and the write. If the lock isn't obtained, the line is
        /// dropped and reported to the event log with forced display; an exception while writing is
        /// reported the same way.
        /// </summary>
        private void WriteToLog(string message)
        {
            TimeSpan lockWait = TimeSpan.FromMilliseconds(500);
            bool lockTaken = false;
            try
            {
               System.Threading.Monitor.TryEnter(syncLock, lockWait, ref lockTaken);
                if (lockTaken)
                {
                    // Must run before the file is opened, because it may switch _currentScroll or
                    // delete the file about to be written.
                    ManageLogFiles();

                    StreamWriter file;
                    if (File.Exists(_currentScroll))
                    {
                        file = File.AppendText(_currentScroll);
                    }
                    else
                    {
                        file = File.CreateText(_currentScroll);
                        // A file created now, on first use or after rotation deleted the old one,
                        // needs its header.
                        _writeHeader = true;
                    }

                    // Because _writeHeader starts true, the first write of each process also puts
                    // a header into an existing file, which marks the start of a new run.
                    if (_writeHeader)
                    {
                        file.WriteLine("===================================================================================================================================");
                        file.WriteLine(string.Format("{0}\t{1}\t{2}\t\t{3}\t\t{4}",
                            "Type", "TID", "DateTime", "TickCount(US)", "Message"));
                        file.WriteLine("===================================================================================================================================");
                        _writeHeader = false;
                    }

                    file.WriteLine(message);

                    file.Close();
                    file.Dispose();


                }
                // Returning still runs the finally below, which releases the lock.
                return;

            }
            catch(Exception ex)
            {
                string errMsg = "Exception in Logger::WriteToLog() ::  " + ex.Message;
                recordIssueDueToException(ex, errMsg, EventLogEntryType.Error, true);
            }
            finally
            {
                // Exit is called only when TryEnter succeeded; exiting a Monitor that isn't held
                // throws SynchronizationLockException.
                if (lockTaken)
                {
                    System.Threading.Monitor.Exit(syncLock);
                }
                else
                {
                    //didn't log! add to log app event log
                    string errMsg = "Could not obtain lock in WriteToLog() [SKIPPING]  " + message;
                    EventLog(errMsg, EventLogEntryType.Error, true);
                }
                
            }
        }
        /// <summary>
        /// Returns "Type::Method" for the frame three levels above this one, so the result depends
        /// on exactly how many calls sit between the method of interest and this one.
        /// </summary>
        private string GetMethodName()
        {
            StackFrame stackFrame = new StackTrace(true).GetFrame(3);
            MethodBase method = stackFrame.GetMethod();
            Type type = method.DeclaringType;
            return string.Format("{0}::{1}", type.Name, method.Name);
        }

        /// <summary>
        /// Logs at Error level. If that throws, the formatted text and the exception go to the
        /// event log, which shows them only when secondary loggers are on.
        /// </summary>
        public void Error(string text, params object[] args)
        {
            try
            {
                WriteMessage(LoggingLevel.Error, Assembly.GetCallingAssembly(), text, args);
            }
            catch (Exception exception)
            {
                string messageFormatted = string.Format(text, args);

                //dump to EventLog app
                recordIssueDueToException(exception, messageFormatted, EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Logs an exception with the calling method's type and name, taken from stack frame 1. The
        /// exception and the details are passed as format args, so the exception's ToString fills
        /// {0} and the message plus trace fill {1}.
        /// </summary>
        public void Error(Exception exception)
        {
            try
            {
                //find the caller of this method (Error(exception)) to do stack reporting of nested level
                StackFrame stackFrame = new StackTrace(true).GetFrame(1);
                string stackDetails = "[" + stackFrame.GetMethod().DeclaringType.Name + ":" +
                                            stackFrame.GetMethod().Name + "] Exception Message : " + exception.Message;
                stackDetails = stackDetails + "\n StackTrace : " + exception.StackTrace;

                WriteMessage(LoggingLevel.Error, Assembly.GetCallingAssembly(), "Exception Message " + "{0} \n Exception Details : {1}", exception, stackDetails);
            }
            catch (Exception exceptionSecondary)
            {
                string errMsg = "Exception in Logger::Error-2() ::  " + exceptionSecondary.Message;
                // The original exception, not the logging failure, is the one recorded; the
                // failure shows only in the message text.
                recordIssueDueToException(exception, errMsg, EventLogEntryType.Error);
            }
        }
        /// <summary>
        /// Like Error(Exception), but puts the caller's text first; the caller's args are applied
        /// later, in WriteMessage, to the whole combined text.
        /// </summary>
        public void Error(Exception exception, string text, params object[] args)
        {
            try
            {
                //find the caller of this method (Error(exception)) to do stack reporting of nested level
                StackFrame stackFrame = new StackTrace(true).GetFrame(1);
                string stackDetails = "[" + stackFrame.GetMethod().DeclaringType.Name + ":" +
                                            stackFrame.GetMethod().Name + "] Exception Message : " + exception.Message;
                stackDetails = stackDetails + "\n StackTrace : " + exception.StackTrace;

                // The caller's args are applied to this combined string (the caller's text, then
                // the stack details and the exception), so braces inside the exception text or
                // the stack text can make Format throw; that case is caught below.
                string longText = string.Format("{0}{2}{1}{2}{3}", text,
                    stackDetails, 
                    Environment.NewLine, exception);

                WriteMessage(LoggingLevel.Error, Assembly.GetCallingAssembly(), longText, args);
                
                
            }
            catch (Exception exceptionSecondary)
            {
                string errMsg = "Exception in Logger::Error-3() \nLogging error:\n" + exceptionSecondary.Message + 
                    "\nFinalMessage:\n";

                recordIssueDueToException(exception, errMsg, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Prefixes the text with the direct caller's [Type:Method]. An Info call from Save in
        /// class Store, in assembly A, ends up as "[A]::[Store:Save]text". Failures go to the event
        /// log as information, shown only when secondary loggers are on.
        /// </summary>
        public void Info(string text, params object[] args)
        {
            try
            {
                StackFrame stackFrame = new StackTrace(true).GetFrame(1);
                string messageString = "[" + stackFrame.GetMethod().DeclaringType.Name + ":" +
                                            stackFrame.GetMethod().Name + "]" + text;
                WriteMessage(LoggingLevel.Info, Assembly.GetCallingAssembly(), messageString, args);
            }
            catch (Exception e)
            {
                string messageFormatted = string.Format(text, args);
                string errMsg = "Exception in Logger::Info() \n" +
                    "UserString:\n"+ messageFormatted + "\n" +
                    "Logging Exception Message:\n" + e.Message;

                EventLog(errMsg, EventLogEntryType.Information);
            }
        }

        /// <summary>
        /// Same caller prefix as Info, at Debug level; a failure is reported as a warning that
        /// includes the raw text.
        /// </summary>
        public void Debug(string text, params object[] args)
        {
            try {
                StackFrame stackFrame = new StackTrace(true).GetFrame(1);
                string messageString = "[" + stackFrame.GetMethod().DeclaringType.Name + ":" +
                                            stackFrame.GetMethod().Name + "]" + text;
                WriteMessage(LoggingLevel.Debug, Assembly.GetCallingAssembly(), messageString, args);
            } catch (Exception exceptionSecondary)
            {
                String errMsg = "Exception in Logger::Debug-1() ::  " + text + exceptionSecondary.Message;
                EventLog(errMsg, EventLogEntryType.Warning);
            }
        }
        /// <summary>
        /// Joins text, a line break and the exception's ToString before args are applied, so each
        /// {n} placeholder in text is still filled from args in WriteMessage, and the exception
        /// text also goes through that formatting when args are given.
        /// </summary>
        public void Debug(Exception exception, string text, params object[] args)
        {
            try
            {
                string longText = string.Format("{0}{1}{2}",
                    text, Environment.NewLine, exception);
                    
                WriteMessage(LoggingLevel.Debug, Assembly.GetCallingAssembly(), longText, args);
            }
            catch (Exception exceptionSecondary)
            {
                String errMsg = "Exception in Logger::Debug-2() ::  " + text + exceptionSecondary.Message;
                recordIssueDueToException(exception, errMsg);
            }
        }
        /// <summary>
        /// Warning level with no caller prefix; only the assembly name is added.
        /// </summary>
        public void Warning(string text, params object[] args)
        {
            try
            {
                WriteMessage(LoggingLevel.Warning, Assembly.GetCallingAssembly(), text, args);
            }
            catch (Exception exceptionSecondary)
            {
                String errMsg = "Exception in Logger::Warning-1() ::  " + text + exceptionSecondary.Message;
                EventLog(errMsg, EventLogEntryType.Warning);
            }
        }
        /// <summary>
        /// Same joining as the exception overload of Debug, at Warning level; its fallback message
        /// carries the exception's message rather than the caller's text.
        /// </summary>
        public void Warning(Exception exception, string text, params object[] args)
        {
            try
            {
                string longText = string.Format("{0}{1}{2}",
                    text, Environment.NewLine, exception);
                WriteMessage(LoggingLevel.Warning, Assembly.GetCallingAssembly(), longText, args);
            }
            catch (Exception exceptionSecondary)
            {
                String errMsg = "Exception in Logger::Warning-2() ::  " + exception.Message + exceptionSecondary.Message;
                EventLog(errMsg, EventLogEntryType.Warning);
            }
        }

        /// <summary>
        /// Runs inside the write lock before every write. It sets up paths on first use. When the
        /// current file has reached MaxLogFileSize, it flips to the other file and deletes it, so
        /// writing restarts on an empty file. With the 1048576-byte limit, _1.log at 1048576 bytes
        /// makes the next write delete _2.log, create it anew with a header and write there, so
        /// about two files' worth of lines is kept at most.
        /// </summary>
        private void ManageLogFiles()
        {
            try
            {
                if (!_isInitialized)
                    Initialize();

                // Dump to the other log file if we reach our limit
                if (MaxLogFileSize > 0)
                {
                    FileInfo info = new FileInfo(_currentScroll);
                    // A file that doesn't exist yet, or is empty, counts as not full.
                    if (info != null && info.Exists && info.Length > 0 && info.Length >= MaxLogFileSize)
                    {
                        _writeHeader = true;

                        //Switch files
                        if (_currentScroll == _scrollOne)
                            _currentScroll = _scrollTwo;
                        else
                            _currentScroll = _scrollOne;

                        //Cleanup Files
                        if (File.Exists(_currentScroll))
                        {
                            File.Delete(_currentScroll);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                string errMsg = "Exception in Logger::ManageLogFiles() ::  " + ex.Message;
                EventLog(errMsg, EventLogEntryType.Warning);
            }
            
        }

        //LoggingStartup
        public void Initialize() //Logger
        {
            // Set first and even after a failure, so Initialize is not retried on every write,
            // nor by the fallback write below.
            _isInitialized = true;
            // Builds "<AppLogSource>_1.log" and "<AppLogSource>_2.log" inside LogPath, creating
            // the folder when it is missing.
            try
            {
                if (!Directory.Exists(LogPath))
                {
                    Directory.CreateDirectory(LogPath);
                }

                // Log Paths
                _scrollOne = string.Format("{0}_1.log", AppLogSource);
                _scrollOne = Path.Combine(LogPath, _scrollOne);
                FileInfo fileInfoOne = new FileInfo(_scrollOne);

                _scrollTwo = string.Format("{0}_2.log", AppLogSource);
                _scrollTwo = Path.Combine(LogPath, _scrollTwo);
                FileInfo fileInfoTwo = new FileInfo(_scrollTwo);

                // Determine which log is the current, right now we assume the file most recently written to is the current one
                if (fileInfoOne == null || !fileInfoOne.Exists || fileInfoOne.Length <= 0)
                {
                    if (fileInfoTwo == null || !fileInfoTwo.Exists || fileInfoTwo.Length <= 0)
                    {
                        _currentScroll = _scrollOne;
                    }
                    else
                    {
                        _currentScroll = _scrollTwo;
                    }
                }
                else
                {
                    if (fileInfoTwo == null || !fileInfoTwo.Exists || fileInfoTwo.Length <= 0)
                    {
                        _currentScroll = _scrollOne;
                    }
                    else//both are valid.
                    {
                        // When both files hold data, the one written last continues; equal write
                        // times pick the second file.
                        if (fileInfoOne.LastWriteTime <= fileInfoTwo.LastWriteTime)
                        {
                            _currentScroll = _scrollTwo;
                        }
                        else
                        {
                            _currentScroll = _scrollOne;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                try
                {
                    // Most likely more detail will go here since the log is recording its own erros but for now
                    // we are just going to log something.

                    _scrollOne = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorlogFile_1.log");
                    // Fallback files in the application's base folder; rotation then swaps between
                    // these two in the usual way.
                    _scrollTwo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ErrorlogFile_2.log");

                    _currentScroll = _scrollOne;
                    // When called from ManageLogFiles, this runs while the same thread already
                    // holds syncLock. Monitor is reentrant, so WriteToLog's TryEnter succeeds and
                    // its Exit leaves the outer hold in place. Because _isInitialized is already
                    // true, Initialize does not run a second time.
                    WriteMessage(LoggingLevel.Error, Assembly.GetExecutingAssembly(), "{0}", ex);
                }
                catch (Exception ex2)
                {
                    // If even the fallback write fails, the original setup exception goes to the
                    // event log, with the second failure's text as the message.
                    recordIssueDueToException(ex, ex2.ToString(), EventLogEntryType.Error);
                }
            }
        }

        /// <summary>
        /// Writes a formatted entry straight to the Application event log under AppLogSource with
        /// the caller's event id, whatever enableSecondaryLoggers says. A failed write is recorded
        /// in the log file instead; a failure around creating the EventLog object goes to the
        /// event-log fallback.
        /// </summary>
        public void AppEvent(int ID, EventLogEntryType Type, string Message, params object[] args)
        {
            try
            {
                using (EventLog myLog = new EventLog("Application"))
                {
                    myLog.Source = AppLogSource;

                    try
                    {
                        myLog.WriteEntry(string.Format(Message, args), Type, ID);

                    }
                    catch (Exception ex)
                    {
                        WriteMessage(LoggingLevel.Error, Assembly.GetExecutingAssembly(), "{0}", ex);
                    }
                }
            }
            catch (Exception exceptionX)
            {
                String errMsg = "Exception in Logger::AppEvent() ::  " + exceptionX.Message;
                recordIssueDueToException(exceptionX, errMsg, EventLogEntryType.Error);
            }
        }

        
    }
}
