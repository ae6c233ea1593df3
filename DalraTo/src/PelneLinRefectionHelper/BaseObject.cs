/*
 * Wraps an arbitrary object and reads, writes and calls its members by name through reflection, so
 * callers need no compile-time reference to its type. Subclasses assign QuickImmoObject in their
 * constructors, which caches the runtime type used by the instance helpers. The static helpers
 * take any object and resolve its type on each call. No lookup is checked, so a missing member or
 * a null value surfaces as an exception.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace DalraTo.PelneLinRefectionHelper
{
    class BaseObject
    {
        private object _quickImmoObject;

        private Type _typeOfQuickImmoObject;

        /// <summary>
        /// Setting null throws at GetType. Calling an instance helper before any assignment fails
        /// on the null cached type.
        /// </summary>
        protected object QuickImmoObject { set {
            _quickImmoObject = value;
            _typeOfQuickImmoObject = _quickImmoObject.GetType();
            }
        }

        public object GetProperty(string propertyName)
        {
            return _typeOfQuickImmoObject.GetProperty(propertyName).GetValue(_quickImmoObject, null);
        }


        public string GetPropertyString(string propertyName)
        {
            // A null property value throws here rather than yielding null or an empty string.
            return _typeOfQuickImmoObject.GetProperty(propertyName).GetValue(_quickImmoObject, null).ToString();
        }

        public int GetPropertyInt(string propertyName)
        {
            // Calls the value's own parameterless ToInt. The unboxing cast throws
            // InvalidCastException unless that returns exactly an int; for example, a returned
            // long 1990 would fail.
            return (int)InvokeMethod(_typeOfQuickImmoObject.GetProperty(propertyName).GetValue(_quickImmoObject, null), "ToInt");
            
        }

        public double GetPropertyDouble(string propertyName)
        {
            return (double)InvokeMethod(_typeOfQuickImmoObject.GetProperty(propertyName).GetValue(_quickImmoObject, null), "ToDouble");

        }


        public void Load()
        {
            // EmptyTypes selects only the parameterless Load overload.
            _typeOfQuickImmoObject.GetMethod("Load", System.Type.EmptyTypes).Invoke(_quickImmoObject, null);
        }

        public static object GetProperty(object ob,  string propertyName)
        {
            return ob.GetType().GetProperty(propertyName).GetValue(ob, null);
        }

        public static void SetProperty(object ob, string propertyName, object value)
        {
            ob.GetType().GetProperty(propertyName).SetValue(ob, value, null);
        }

        public static object InvokeMethod(object ob, string methodName)
        {
            return ob.GetType().GetMethod(methodName, System.Type.EmptyTypes).Invoke(ob, null);
        }
    }
}
