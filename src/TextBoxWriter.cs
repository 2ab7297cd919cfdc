/*
 * Redirects text writes into a WPF TextBox. Single characters and lines are queued on the
 * application dispatcher, and lines gain a local timestamp prefix and a newline, while
 * Write(string) sets the text directly on the calling thread.
 */
namespace spacedeskConsole
{
    using System;
    using System.IO;
    using System.Text;
    using System.Windows.Controls;

    using WIN = System.Windows;

    public class TextBoxWriter : TextWriter
    {
        readonly TextBox ConsoleOut;

        public TextBoxWriter(TextBox control)
        {
            this.ConsoleOut = control;
        }

        public override void Write(char value)
        {
            // BeginInvoke returns at once; queued appends run on the UI thread in order.
            WIN.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    ConsoleOut.Text += value.ToString();
                }
            )
            );
        }

        public override void WriteLine(string value)
        {
            // will always be called from a non-ui thread so lets use the dispatcher
            WIN.Application.Current.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    string dataLog = DateTime.Now.ToString() + " :: " + value + "\n";
                    ConsoleOut.Text += dataLog;
                }
            )
            );
        }

        public override void Write(string value)
        {
            // No dispatcher here, so this call touches the control from whichever thread calls it.
            ConsoleOut.Text = ConsoleOut.Text + value;
        }

        /// <summary>
        /// Reports UTF-16, though no bytes are produced, since text goes straight to the control.
        /// </summary>
        public override Encoding Encoding
        {
            get { return Encoding.Unicode; }
        }
    }
}
