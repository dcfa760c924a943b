/*
 * Holds the progress value and message for a progress window, raising PropertyChanged on each set,
 * and cancels work through the token source it was given.
 */
using System.ComponentModel;

namespace Tallenex.ModelExporter.HardCore.UserInterface
{
    /// <summary>
    /// State of the progress window; Cancel cancels the work that reports to it.
    /// </summary>
    public class ProgressViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Supplied by the caller; Cancel only signals this source, and the work holding its token
        /// sees the request.
        /// </summary>
        private readonly CancellationTokenSource _tokenSource;
        private int _progress;
        private string _message;

        public ProgressViewModel(CancellationTokenSource tokenSource)
        {
            _tokenSource = tokenSource;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Progress
        {
            get => _progress;
            set
            {
                _progress = value;
                // Raised even when the value is unchanged, so bound views refresh on every set.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Message)));
            }
        }

        public void Cancel()
        {
            _tokenSource.Cancel();
        }
    }
}
