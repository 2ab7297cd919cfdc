/*
 * Routes text from a TextWriter into a WPF TextBox by appending to its Text. Characters and
 * WriteLine output are queued on the application dispatcher, and WriteLine adds a timestamp.
 * Write(string) appends directly on the calling thread.
 */
using System;
using System.Text;
using System.IO;
using System.Windows.Controls;
using System.Windows;

namespace SConsole
{
    public class TextBoxWriter : TextWriter
    {
        TextBox ConsoleOut;
        
        public TextBoxWriter(TextBox control)
        {
            ConsoleOut = control;
        }

        public override void Write(Char value)
        {
            // BeginInvoke queues the append and returns without waiting, so the character appears
            // later.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                ConsoleOut.Text += value.ToString();
            }));
        }

        public override void WriteLine(string value)
        {
            // Null or empty lines are dropped, so they add no timestamped blank line.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // For example, "ready" becomes the current time's string, then " :: ready" and a
                // newline.
                string feedText = DateTime.Now.ToString() + " :: " + value + "\n";
                ConsoleOut.Text += feedText;
            }));
        }

        public override void Write(String value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            ConsoleOut.Text += value;
        }

        public override Encoding Encoding
        {
            get { return Encoding.Unicode; }
        }

    }


}
