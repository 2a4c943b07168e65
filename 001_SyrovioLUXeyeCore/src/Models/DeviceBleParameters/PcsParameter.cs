/*
 * A typed view over the base PcsParameter. Value converts the base's stored value to T, while
 * GetAsync and SetAsync pass this instance to the shared handler, which does the device reads and
 * writes. Two instances are equal when their runtime types match and their values are equal.
 */
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Syrovio.LUXeye.Core.Utils.BleParameterHandling;

#pragma warning disable 1591
namespace Syrovio.LUXeye.Core.Models.DeviceBleParameters
{
    /// <summary>
    /// Device parameter set default value, but auto asynchronously read from device and maybe write to device
    /// </summary>
    /// <typeparam name="T">The type of the value</typeparam>
    [ExcludeFromCodeCoverage]
    public class PcsParameter<T> : PcsParameter
    {
        public PcsParameter(ParameterMetaData parameterMetaData, IPcsParameterHandler parameterHandler, T initialData)
            : base(parameterMetaData, parameterHandler, initialData)
        {
        }

        /// <summary>
        /// The new modifier hides the base Value, so code that holds this object as a plain
        /// PcsParameter reaches the base member instead.
        /// </summary>
        public new T Value
        {
            get { return (T)GetValue(typeof(T)); }
            set { SetValue(value); }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((PcsParameter<T>)obj);
        }

        private bool Equals(PcsParameter<T> other)
        {
            // This calls Equals on this instance's Value, so a null value throws
            // NullReferenceException.
            return Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            // The hash comes from the base and does not depend on Value.
            return base.GetHashCode();
        }

        public new Task<T> GetAsync(bool forceUpdate = false)
        {
            return ParameterHandler.GetAsync<T>(this, forceUpdate);
        }

        public new Task<bool> SetAsync(T value)
        {
            return ParameterHandler.SetAsync(this, value);
        }
    }
}
