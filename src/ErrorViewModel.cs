/*
 * Holds one error message for the Error page and raises PropertyChanged when it changes.
 * MainWindow builds it with the text of the startup check that failed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace LicenseManager
{
    class ErrorViewModel : INotifyPropertyChanged
    {
        private String _error;
        
        public ErrorViewModel( string error)
        {
            Error = error;
	    }

        public String Error
        {
            get { return _error; }
            set { _error = value; OnPropertyChanged(); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
