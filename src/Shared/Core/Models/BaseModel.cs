/*
 * Base class for models that tell bindings when a property changes. A setter calls SetProperty,
 * which compares the old and new values, calls the OnPropertyChanging hook, stores the value, and
 * then raises PropertyChanged with the caller's property name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Shared.Core.Models
{
	public abstract class BaseModel:INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		protected bool SetProperty<TProperty>(ref TProperty member, TProperty value, [CallerMemberName] string propertyName = null)
		{
			// CheckPropertyChanged returns true when the values are equal. So true means nothing
			// changed: nothing is stored or raised, and the method returns false.
			if (CheckPropertyChanged(member, value)) return false;
			OnPropertyChanging(member, value);
			member = value;
			OnPropertyChanged(propertyName);
			return true;
		}

		protected virtual bool CheckPropertyChanged<TProperty>(TProperty oldValue, TProperty newValue)
		{
			// Uses the type's default equality, so reference types without an Equals override are
			// compared by reference.
			return EqualityComparer<TProperty>.Default.Equals(oldValue, newValue);
		}

		protected virtual void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		protected virtual void OnPropertyChanging<TProperty>(TProperty oldValue, TProperty newValue)
		{
		}

		public void RaisePropertyChanged(string propertyName)
		{
			this.OnPropertyChanged(propertyName);
		}
	}
}
