// Stand-in for the Microsoft.SceReader framework: raises PropertyChanged for the member an expression names.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.SceReader
{
    public static class NotifyPropertyChangedProvider
    {
        public static void NotifyPropertyChanged<T, TProperty>(this T sender, PropertyChangedEventHandler handler, Expression<Func<T, TProperty>> property)
        {
            if (handler != null)
            {
                handler(sender, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
            }
        }
    }
}
