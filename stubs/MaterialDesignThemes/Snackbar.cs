// Stand-in for the MaterialDesignThemes package: a bar that shows each queued message in turn
// for a few seconds.
using System;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    public class Snackbar : ContentControl
    {
        private static readonly TimeSpan ShowFor = TimeSpan.FromSeconds(3);

        private readonly DispatcherTimer _timer;

        private SnackbarMessageQueue _messageQueue;

        public Snackbar()
        {
            _timer = new DispatcherTimer(DispatcherPriority.Normal, Dispatcher) { Interval = ShowFor };
            _timer.Tick += (s, e) => { _timer.Stop(); ShowNext(); };
        }

        public SnackbarMessageQueue MessageQueue
        {
            get => _messageQueue;
            set
            {
                _messageQueue = value;
                value?.Attach(this);
            }
        }

        /// <summary>
        /// Runs on the dispatcher: shows the next message, or clears the bar when none is left.
        /// </summary>
        internal void ShowNext()
        {
            if (_timer.IsEnabled)
            {
                return;
            }
            if (_messageQueue != null && _messageQueue.TryDequeue(out object content))
            {
                Content = content.ToString();
                _timer.Start();
            }
            else
            {
                Content = null;
            }
        }
    }

    /// <summary>
    /// {materialDesign:MessageQueue} gives a new queue.
    /// </summary>
    public class MessageQueueExtension : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return new SnackbarMessageQueue();
        }
    }
}
