/*
 * Wraps a value with change notification and an IsValid flag that the validation rule recomputes
 * on every accepted set. An optional getter and setter let it mirror an outside value instead of
 * only its own field.
 */
using System;
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.Utils
{
    public class ValidatableProperty<T> : MvxNotifyPropertyChanged
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Predicate<T> _validationRule;
        private bool _isValid;
        private T _value;

        public ValidatableProperty(Predicate<T> validationRule, Func<T> getter = null, Action<T> setter = null)
        {
            _validationRule = validationRule;
            _getter = getter;
            _setter = setter;
        }

        public T Value
        {
            get
            {
                if (_getter != null)
                {
                    return _getter();
                }

                return _value;
            }
            set
            {
                // The comparison is against the stored field, not the getter, so a mirrored value
                // changed elsewhere is still compared with the last value set here.
                if (Equals(value, _value))
                {
                    return;
                }

                _value = value;

                _setter?.Invoke(value);
                // IsValid starts false and changes only here, so it stays false until a set that
                // differs from default(T).
                IsValid = this._validationRule(value);

                RaisePropertyChanged();
            }
        }

        public bool IsValid
        {
            get { return _isValid; }
            set
            {
                _isValid = value;
                RaisePropertyChanged();
            }
        }
    }
}
