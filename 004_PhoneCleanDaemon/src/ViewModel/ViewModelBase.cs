using System;
using System.Diagnostics;
using System.ComponentModel;
using PhoneCleanDaemon.ToolHelper;
using System.Windows;
using ToolsHelper.SysLog;

namespace PhoneCleanDaemon.ViewModel
{
    /// <summary>
    /// Base for view models. Provides change notification and a Dispose hook that calls OnDispose.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private Visibility _isSearchVisiable;

        protected ViewModelBase() { } 
        #region Display Name
        public virtual string DisplayName { get; protected set; }
        #endregion // Display Name

        #region "IsSearchVisible proepty"
        public Visibility IsSearchVisiable
        {
            get
            {
                return _isSearchVisiable;
            }
            set
            {
                _isSearchVisiable = value;
            }
        }
        #endregion
        #region Debugging Aides 
        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from release builds, so name checks
        /// happen only in debug.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;
                if (this.ThrowOnInvalidPropertyName)
                {
                    throw new Exception(msg);
                }
                else
                {
                    Debug.Fail(msg);
                }
            }
        }

        /// <summary>
        /// Returns whether an exception is thrown, or if a Debug.Fail() is used
        /// when an invalid property name is passed to the VerifyPropertyName method.
        /// The default value is false, but subclasses used by unit tests might 
        /// override this property's getter to return true.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName { get; private set; } 
        #endregion 
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Exceptions from the name check or from handlers are logged and swallowed, so a failing
        /// handler never breaks the setter that raised the event.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            try
            {
                this.VerifyPropertyName(propertyName);
                // Copying the handler to a local keeps the null check and the call on the same
                // delegate if a subscriber detaches in between.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    var e = new PropertyChangedEventArgs(propertyName);
                    handler(this, e);
                }
            }
            catch (Exception ex)
            {
                LogMessager.WriteInfo("Property Changed Exception. Message:" + ex.Message);
            }
        }

        #endregion // INotifyPropertyChanged Members 
        #region IDisposable Members 

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            this.OnDispose();
        }
        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }
        #endregion 
    }
}
