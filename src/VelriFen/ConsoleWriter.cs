/*
 * Turns text written to a TextWriter into events: each Write override wraps its text in a
 * ConsoleWriterEventArgs and raises WriteEvent, while WriteLine(string) raises WriteLineEvent.
 * With no handler attached, the text is simply dropped. The writer keeps no buffer, so each event
 * carries only the text of that one call.
 */
using System;
using System.IO;
using System.Text;

namespace VelriFen
{
    public class ConsoleWriterEventArgs : EventArgs
    {
        public ConsoleWriterEventArgs(string value)
        {
            Value = value;
        }

        public string Value { get; private set; }
    }

    /// <summary>
    /// A TextWriter that raises one event for each text written: WriteLineEvent for a line, with
    /// its line break, and WriteEvent for anything else.
    /// </summary>
    public class ConsoleWriter : TextWriter
    {
        public event EventHandler<ConsoleWriterEventArgs> WriteEvent;
        public event EventHandler<ConsoleWriterEventArgs> WriteLineEvent;

        /// <summary>
        /// Reports UTF-8, but no bytes are ever encoded, because text reaches the handlers as
        /// strings.
        /// </summary>
        public override Encoding Encoding
        {
            get { return Encoding.UTF8; }
        }

        public override void Write(char value)
        {
            WriteEvent?.Invoke(this, new ConsoleWriterEventArgs(value.ToString()));
        }

        public override void Write(char[] buffer, int index, int count)
        {
            WriteEvent?.Invoke(this, new ConsoleWriterEventArgs(new string(buffer, index, count)));
        }

        public override void Write(string value)
        {
            WriteEvent?.Invoke(this, new ConsoleWriterEventArgs(value));
        }

        public override void WriteLine(string value)
        {
            // One call gives one event that already holds the line break: WriteLine("ab") raises
            // WriteLineEvent with "ab" plus NewLine, and a null value gives NewLine alone, since
            // concatenating null adds nothing.
            WriteLineEvent?.Invoke(this, new ConsoleWriterEventArgs(value + NewLine));
        }
    }
}
