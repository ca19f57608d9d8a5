// Stand-in for the MaterialDesignThemes package: the message queue that the view models fill and
// that a Snackbar shows.
using System.Collections.Generic;

namespace MaterialDesignThemes.Wpf
{
    public interface ISnackbarMessageQueue
    {
        void Enqueue(object content);
    }

    /// <summary>
    /// Holds messages until the Snackbar that shows them takes each in turn. Enqueue may be called
    /// from any thread; the Snackbar is told on its own dispatcher.
    /// </summary>
    public class SnackbarMessageQueue : ISnackbarMessageQueue
    {
        private readonly Queue<object> _pending = new Queue<object>();

        private Snackbar _snackbar;

        public void Enqueue(object content)
        {
            lock (_pending)
            {
                _pending.Enqueue(content);
            }
            _snackbar?.Dispatcher.BeginInvoke(new System.Action(_snackbar.ShowNext));
        }

        internal void Attach(Snackbar snackbar)
        {
            _snackbar = snackbar;
            snackbar.Dispatcher.BeginInvoke(new System.Action(snackbar.ShowNext));
        }

        internal bool TryDequeue(out object content)
        {
            lock (_pending)
            {
                bool any = _pending.Count > 0;
                content = any ? _pending.Dequeue() : null;
                return any;
            }
        }
    }
}
