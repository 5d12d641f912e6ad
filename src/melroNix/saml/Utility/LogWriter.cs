/*
 * Appends timestamped debug entries to melroNixlog.txt in the process's current directory, but
 * only when the "enabledebuglogs" setting is "true". LogLevel holds bracketed tags that callers
 * put in front of messages. LogWrite checks the setting on each call through a new Utils, opens
 * the file in append mode and passes the writer to Log, which writes a header line, the message
 * and a separator. I/O failures inside the try blocks are swallowed.
 */
using System.IO;
using System;
using Microsoft.Extensions.Configuration;

namespace melroNix.saml.Utility
{
    public class LogLevel 
    {
        public static String SAMLResponse = "[SAMLResponse]";
        public static String SAMLLoginRequest = "[SAMLLoginRequest]";
        public static String Certificate = "[Certificate]";
        public static String SAMLLogoutRequest = "[SAMLLogoutRequest]";
        public static String Admin = "[Admin]";
        public static String EndUser = "[EndUser]";
        public static String ViewRendering = "[ViewRendering]";
    }
    public class LogWriter
    {
        public IConfiguration configuration;
        public LogWriter(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        private string logFilePath = string.Empty;
        public void LogWrite(string logLevel, string logMessage)
        {
            Utils utils = new Utils(configuration);
            // The comparison is an exact, case-sensitive string match, so a value of "True" leaves
            // logging off.
            if (utils.getConfig("enabledebuglogs") == "true")
            {
                logFilePath = Path.Combine(Directory.GetCurrentDirectory(), "melroNixlog.txt");
                try
                {
                    // File.AppendText creates the file if it is missing, and the using block
                    // disposes the writer, flushing each entry before LogWrite returns.
                    using (StreamWriter w = File.AppendText(logFilePath))
                    {
                        Log(logLevel + " " + logMessage, w);
                    }
                }
                catch
                {

                }
            }
        }
        public void Log(string logMessage, TextWriter txtWriter)
        {
            try
            {
                txtWriter.Write("\r\nLog Entry : ");
                txtWriter.WriteLine($"{DateTime.Now.ToLongTimeString()} {DateTime.Now.ToLongDateString()}");
                txtWriter.WriteLine($"  :{logMessage}");
                txtWriter.WriteLine("-------------------------------");
            }
            catch
            {
            }
        }
        #region For Readablity
        public static String LogExceptionMessage(Exception ex)
        {
            // The InnerException field prints the whole inner exception as a string, while
            // InnerTrace prints only its message, or nothing when there is no inner exception.
            return $"Exception Type={ex.GetType()}\nMessage={ex.Message}\nStackTrace={ex.StackTrace}\nInnerException={ex.InnerException}\nInnerTrace={(ex.InnerException != null ? ex.InnerException.Message : string.Empty)}";
        }
        #endregion
    }
}
