using System;
using System.Linq.Expressions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.Utils
{
    /// <summary>
    /// Modify property of classes having no property changed notification
    /// Defines the update action if provided to value owner
    /// Notifies for changes to views if models and/or view model are mvvmCross.NotifyChanges
    /// </summary>
    public class ModifyProperty<TPropertyHost, TProperty> : MvxNotifyPropertyChanged, IModifyProperty
    {
        #region Fields

        /// <summary>
        /// Gets a setter for bean used to update the value for 'PropertyName' in bean
        /// </summary>
        private readonly Action<TPropertyHost, TProperty> _propertySetter;

        /// <summary>
        /// Gets a getter for passed in property expression used to get the current value from bean of property named 'PropertyName'
        /// </summary>
        private readonly Func<TPropertyHost, TProperty> _propertyGetter;

        /// <summary>
        /// Gets the function which provides the plain (original model) object for comparison
        /// </summary>
        private readonly Func<TPropertyHost> _getReferenceObject;

        /// <summary>
        /// Gets the function which provides the actual (updated model) object for comparison
        /// </summary>
        private readonly Func<TPropertyHost> _getActualObject;

        /// <summary>
        /// Gets or sets the action performed in case the value has been modified.
        /// This means: Ascend the modification to the owner.
        /// </summary>
        private readonly Action<TProperty> _onUpdate;

        /// <summary>
        /// Property name string, will be set by reflecting property in ctor.
        /// </summary>
        private readonly string _propertyName;
        #endregion

        #region Ctors
        /// <summary>
        /// Fixed objects are wrapped in closures, so both constructors share one path that reads
        /// the hosts on each access.
        /// </summary>
        public ModifyProperty(TPropertyHost actualObject, TPropertyHost referenceObject, Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null)
            : this(() => actualObject, () => referenceObject, propertyExpression, onUpdate)
        {
        }
        public ModifyProperty(Func<TPropertyHost> getActualObject, Func<TPropertyHost> getReferenceObject, Expression<Func<TPropertyHost, TProperty>> propertyExpression, Action<TProperty> onUpdate = null)
        {
            if (getActualObject == null)
            {
                throw new ArgumentNullException("getActualObject");
            }
            if (getReferenceObject == null)
            {
                throw new ArgumentNullException("getReferenceObject");
            }
            if (propertyExpression == null)
            {
                throw new ArgumentNullException("propertyExpression");
            }
            _onUpdate = onUpdate;
            _getActualObject = getActualObject;
            _getReferenceObject = getReferenceObject;
            // The setter is rebuilt from the property name, so the expression has to be a direct,
            // writable property of the host; a nested path throws in ExpressionHelper.
            _propertyGetter = propertyExpression.Compile();
            _propertyName = ExpressionHelper.GetPropertyName(propertyExpression);
            _propertySetter = ExpressionHelper.GetPropertySetter<TPropertyHost, TProperty>(_propertyName);
        }

        #endregion

        #region Properties
        /// <summary>
        /// Gets the actual host bean to read from / write to
        /// </summary>
        private TPropertyHost ActualObject
        {
            get
            {
                return _getActualObject();
            }
        }
        /// <summary>
        /// Gets the reference host bean to read original values from
        /// </summary>
        private TPropertyHost ReferenceObject
        {
            get
            {
                return _getReferenceObject();
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// The value of the property of the actualBean
        /// Performing an update only effects the actualBean
        /// </summary>
        public TProperty Value
        {
            get
            {
                // While the actual object is missing, reads give the default value and writes are
                // ignored.
                if (ActualObject == null)
                {
                    return default(TProperty);
                }
                return _propertyGetter(ActualObject);
            }
            set
            {
                UpdateValue(value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has been modified, 
        /// meaning, the actual object and the reference object have different values
        /// </summary>
        public bool IsModified
        {
            get
            {
                // Without both objects, or with a null original value, the property never counts
                // as modified.
                if (ActualObject == null || ReferenceObject == null)
                {
                    return false;
                }
                var orgValue = _propertyGetter(ReferenceObject);
                if (orgValue == null)
                {
                    return false; // Return false if no reference provided
                }
                var currentValue = _propertyGetter(ActualObject);
                // A current value of null is also reported as not modified, even when the original
                // was not null.
                return currentValue != null && !currentValue.Equals(orgValue);
            }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Updates the current value.
        /// </summary>
        /// <param name="value">Value.</param>
        void UpdateValue(TProperty value)
        {
            // ignore updates when actual object hasn't been set
            if (ActualObject == null)
            {
                return;
            }

            // prevent unnessary updates
            var orgValue = _propertyGetter(ActualObject);
            // A null value is compared safely, so a reference-typed property can be cleared.
            if (object.Equals(value, orgValue))
            {
                return;
            }

            // Update value and ascend updates to owner
            SetPropertyValue(ActualObject, value);
            try
            {
				_onUpdate?.Invoke(value);
            }
            catch (Exception ex)
            {
                Track.TrackWarning(ex, GetType().Name, "_onUpdate");
                Mvx.Error(ex.Message); // Properly log exception
                SetPropertyValue(ActualObject, orgValue); // re-Set original value on error
            }

            // Both notifications fire even after a rollback, so bound views reread the restored
            // value.
            RaisePropertyChanged(() => IsModified);
            RaisePropertyChanged(() => Value);
        }

        /// <summary>
        /// Sets the value of the property
        /// </summary>
        /// <param name="target">object to set property of</param>
        /// <param name="value">value to set</param>
        private void SetPropertyValue(TPropertyHost target, TProperty value)
        {
            _propertySetter(target, value);
        }
        #endregion
    }

    /// <summary>
    /// Specialized ModifyProperty class used for Configuration data.
    /// Used to interface Configuration properties to view and views to view models
    /// </summary>
    public class ConfigurationModifyProperty<T> : ModifyProperty<Configuration, T>
    {
        #region Ctor

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="ConfigurationModifyProperty{T}"/> class.
        /// </summary>
        /// <param name="getActualConfiguration">Function to provide the actual (modified) Configuration object</param>
        /// <param name="getReferenceConfiguration">Function to provide the plain (unmodified) Configuration object</param>
        /// <param name="propertyExpression">Property expression to establish the link with properties of Configuration object</param>
        /// <param name="onUpdate">On update performed when callee wants the changes to be ascended to owner</param>
        public ConfigurationModifyProperty(Func<Configuration> getActualConfiguration, Func<Configuration> getReferenceConfiguration, Expression<Func<Configuration, T>> propertyExpression, Action<T> onUpdate = null)
            : base(getActualConfiguration, getReferenceConfiguration, propertyExpression, onUpdate)
        {
        }

        #endregion
    }
}
