using System;
using System.ComponentModel;
using System.Diagnostics;

namespace PhoneCleanUI.ViewModel
{
    /// <summary>
    /// Base for screen models. It raises PropertyChanged, and its Dispose only forwards to
    /// OnDispose.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        #region Properties and Fields
 
        /// <summary>
        /// Returns the user-friendly name of this object.
        /// Child classes can set this property to a new value,
        /// or override it to determine the value on-demand.
        /// </summary>
        public virtual string DisplayName { get; protected set; }
 
        #endregion // Properties and Fields
 
        #region Debugging Aides
 
        /// <summary>
        /// Warns the developer if this object does not have
        /// a public property with the specified name. This 
        /// method does not exist in a Release build.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                // ThrowOnInvalidPropertyName defaults to false, so an unknown name is ignored and
                // the event is still raised.
                string message = "Invalid property name: " + propertyName;
 
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(message);
            }
        }
 
        /// <summary>
        /// Returns whether an exception is thrown when an invalid
        /// property name is passed to the VerifyPropertyName method.
        /// The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }
 
        #endregion // Debugging Aides
 
        #region INotifyPropertyChanged Members
 
        /// <summary>
        /// Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The call is removed from Release builds by Conditional("DEBUG"), so the name is
            // checked through TypeDescriptor only in Debug builds.
            this.VerifyPropertyName(propertyName);

            // PropertyChanged is null when there are no subscribers.
            if (this.PropertyChanged != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                this.PropertyChanged(this, e);
            }
        }

        protected void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property) => OnPropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
 
        #endregion // INotifyPropertyChanged Members
        #region IDisposable Members
 
        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            // There is no guard against repeated calls, so an override of OnDispose runs every
            // time Dispose is called.
            this.OnDispose();
        }
 
        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
 
        #endregion // IDisposable Members
    }
}
