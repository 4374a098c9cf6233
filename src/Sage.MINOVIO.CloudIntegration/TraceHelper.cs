/*
 * Writes timed, prefixed trace output for one plugin operation through System.Diagnostics.Trace.
 * The constructor starts a stopwatch and writes a header with the operation name, user and data
 * folder. Done stops the stopwatch and writes the elapsed time. Then, only when a file named
 * SCA-Verbose.txt sits beside the running assembly, it dumps the returned object line by line. The
 * stopwatch is started only in the constructor and never restarted, so an instance times a single
 * operation.
 */
using Sage.CRE.CloudConnector.Integration.Interfaces.DataContracts;
using Sage.MINOVIO.CloudIntegration.Common;
using System.Diagnostics;
using System;
using System.IO;
using System.Text;

namespace Sage.MINOVIO.CloudIntegration
{
    class TraceHelper
    {
        private string _context;
        private bool _fileFoundMessageDisplayed;
        private Stopwatch _elapsedTime = new Stopwatch();

        /// <summary>
        /// Added in front of every line written, including each line of a data dump.
        /// </summary>
        private readonly string linePrefix = "[SCA] ";

        public TraceHelper(String user, String dataFolder, String context)
        {
            _context = context;

            _elapsedTime.Start();
            WriteLine("Sage300CRE Plugin - " + context + "   " + DateTime.Now.ToString());
            WriteLine("--user: " + user);
            WriteLine("--data folder: " + dataFolder);
        }

        public void WriteLine(String line)
        {
            Trace.WriteLine(linePrefix + line);
        }

        //This prints an entity
        public void Print<T>(T entity, String context)
        {
            if (VerboseMode)
            {
                if (!String.IsNullOrEmpty(context))
                {
                    WriteLine(context);
                }

                PrintPrivate(entity);
            }
        }

        public void Print<T>(T entity)
        {
            if (VerboseMode)
            {
                PrintPrivate(entity);
            }
        }

        private void PrintPrivate<T>(T entity)
        {
            String printMe = OutputText.Generate(entity);
            // Splitting on CRLF lets every line of the generated text carry the prefix.
            // StringSplitOptions.None keeps blank lines, and text that uses bare LF stays one
            // line.
            String[] lines = printMe.Split(new String[]{"\r\n"}, StringSplitOptions.None);
            foreach(String line in lines)
            {
                WriteLine(line);
            }
        }

        public void Done<T>(T entity)
        {
            DoneCommon();
            Print(entity, "Data returned to SCA:");
        }

        public void Done<T>(PostEntryResponse<T> postEntryResponse)
        {
            DoneCommon();
            Print(postEntryResponse, "Data returned to SCA:");
        }

        /// <summary>
        /// The file system is checked on every read, so creating or deleting the file takes effect
        /// without a restart. The found or not-found message is written only on the first read
        /// after construction, or after DoneCommon clears the flag.
        /// </summary>
        private bool VerboseMode
        {
            get
            {
                string pluginDIR = System.Reflection.Assembly.GetExecutingAssembly().Location;
                string pluginPath = Path.GetDirectoryName(pluginDIR);
                string logFilePath = Path.Combine(pluginPath, "SCA-Verbose.txt");

                bool fileFound = File.Exists(logFilePath);

                if (!_fileFoundMessageDisplayed)
                {
                    StringBuilder verboseFoundMessage = new StringBuilder()
                        .Append("File ")
                        .Append(logFilePath)
                        .Append(" was ");

                    if (!fileFound)
                    {
                        verboseFoundMessage.Append("NOT ");
                    }

                    verboseFoundMessage.Append("found.");

                    WriteLine(verboseFoundMessage.ToString());

                    if (!fileFound)
                    {
                        WriteLine("Create this file to enable output of data exchanged between SCA and Sage300CRE plugin.");
                    }

                    _fileFoundMessageDisplayed = true;
                }
                
                return fileFound;
            }
        }

        private void DoneCommon()
        {
            // Elapsed is read after Stop, so the reported TimeSpan, such as 00:00:01.2500000,
            // covers the time from construction to this call.
            _elapsedTime.Stop();
            WriteLine("--" + _context + " completed in " + _elapsedTime.Elapsed.ToString());

            // Cleared after the completion line, so the Print that follows in Done writes the
            // verbose file message again, right after the timing line.
            _fileFoundMessageDisplayed = false;
        }
    }
}
