using System.Collections.Generic;
using MaterialDesignThemes.Wpf;

namespace LicenseManager.Tests
{
    /// <summary>
    /// Keeps the text of every message that a view model queues; Enqueue may come from a worker thread.
    /// </summary>
    class RecordingMessageQueue : ISnackbarMessageQueue
    {
        private readonly List<string> _messages = new List<string>();

        public void Enqueue(object content)
        {
            lock (_messages)
            {
                _messages.Add(content.ToString());
            }
        }

        public string[] Messages
        {
            get
            {
                lock (_messages)
                {
                    return _messages.ToArray();
                }
            }
        }
    }
}
