/*
 * Gives any INotifyPropertyChanged object a setter helper. It compares the field with the new
 * value using the type's default equality comparer. When they are equal it returns false and
 * raises nothing; otherwise it stores the value, raises the event and returns true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace LicenseManager
{
    public static class NotifyPropertyChangedExtenstion
    {
        public static bool MutateVerbose<TField>(this INotifyPropertyChanged instance, ref TField field, TField newValue, Action<PropertyChangedEventArgs> raise, [CallerMemberName] string propertyName = null)
        {
            if(EqualityComparer<TField>.Default.Equals(field, newValue)) return false;
            field = newValue;
            raise?.Invoke(new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
