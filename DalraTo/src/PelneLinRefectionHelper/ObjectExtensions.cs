namespace DalraTo.PelneLinRefectionHelper
{
    /// <summary>
    /// Lets any object call BaseObject's static reflection helpers as instance methods.
    /// </summary>
    static class ObjectExtensions
    {
        public static object GetProperty(this object ob, string propertyName)
        {
            return BaseObject.GetProperty(ob, propertyName);
        }

        public static void SetProperty(this object ob, string propertyName, object value)
        {
            BaseObject.SetProperty(ob, propertyName, value);
        }

        public static object InvokeMethod(this object ob, string methodName)
        {
            return BaseObject.InvokeMethod(ob, methodName);
        }
    }
}
