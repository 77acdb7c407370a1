/*
 * Base class for raising INotifyPropertyChanged events, with the property named either by a string
 * or by a lambda such as () => Name, whose name is read from its expression tree.
 */
using System;

namespace WifiNetworkSelector
{
    public class PropertyChangedBase : System.ComponentModel.INotifyPropertyChanged
    {
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            // Copying the event to a local keeps an unsubscribe after the null check from causing
            // a call on null.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }


        protected virtual void NotifyPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            var propertyName = GetPropertyName(property);
            NotifyPropertyChanged(propertyName);
        }

        public static string GetPropertyName<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            // A body that is not a member access, like () => 5, fails this cast; a field access
            // passes it but fails the check below.
            var expression = (System.Linq.Expressions.MemberExpression)property.Body;

            var propertyInfo = expression.Member as System.Reflection.PropertyInfo;
            if (propertyInfo == null)
            {
                throw new ArgumentException("The lambda expression 'property' should point to a valid Property");
            }

            return propertyInfo.Name;
        }


        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
