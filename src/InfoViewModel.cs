using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace LicenseManager
{
    class InfoViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder that lasts only until LoadInfoItems replaces it in the constructor.
        /// </summary>
        private string _productNameAndVersion = "LicenseManager Version: 0.0.0.0";

        private string _nalpDllVersion = "";

        private string _machineType = "";

        private string _productCopyRight = "©2025 Example Devices Corporation and/or its affiliates. All rights reserved.";

        public InfoViewModel(string dllVersion, string machineType)
        {
            NalpDllVersion = dllVersion;
            MachineType = machineType;
            LoadInfoItems();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string ProductNameAndVersion
        {
            get => _productNameAndVersion;
            set
            {
                _productNameAndVersion = value;
                OnPropertyChanged(nameof(ProductNameAndVersion));
            }
        }

        public string NalpDllVersion
        {
            get => _nalpDllVersion;
            set
            {
                _nalpDllVersion = value;
                OnPropertyChanged(nameof(NalpDllVersion));
            }
        }


        public string MachineType
        {
            get => _machineType;
            set
            {
                _machineType = value;
                OnPropertyChanged(nameof(MachineType));
            }
        }

        public string ProductCopyRight
        {
            get => _productCopyRight;
            set
            {
                _productCopyRight = value;
                OnPropertyChanged(nameof(ProductCopyRight));
            }
        }

        private void LoadInfoItems()
        {
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            ProductNameAndVersion = myFileVersionInfo.ProductName.ToString() + " Version: " + myFileVersionInfo.ProductVersion.ToString();
            ProductCopyRight = myFileVersionInfo.LegalCopyright.ToString();
        }
    }
}
