// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): the base of view
// models, which tells bindings of changed properties.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using Dorleria.Toolkit.Extensions;

namespace Dorleria.Toolkit.MVVM
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores a new value in the field and tells of the property, then runs onChanged; an equal
        /// value changes nothing.
        /// </summary>
        protected void UpdateProperty<T>(Expression<Func<T>> property, ref T field, T value, Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return;
            }

            field = value;
            OnPropertyChanged(property);
            onChanged?.Invoke();
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(Property.GetName(property)));
        }
    }
}
