/*
 * Pairs an open append stream with its path and the entry time that opened it.
 */
using System;
using System.IO;

namespace LogFiles
{
    internal class LogFileWriter
    {
        public DateTime CreatedAt;
        public string FileName;
        public StreamWriter Writer;


        public LogFileWriter()
        {
        }
    }
}
