using System;
using System.Collections.Generic;
using System.Reflection;

namespace VelmeLia.Core.Helpers
{
    public static class ObjectHelper
    {
        /// <summary>
        /// Shallow copy: reference-typed properties are shared, and fields are not copied. The type
        /// needs a public parameterless constructor.
        /// </summary>
        public static object Clone(object obj)
        {
            //Get the type of source object and create a new instance of that type
            Type type = obj.GetType();
            var obtemp = Activator.CreateInstance(type);

            //Get all the properties of source object type
            var properties = new List<PropertyInfo>(type.GetProperties());

            //Iterate through all the properties
            //and assign the values from souce to target object
            properties.ForEach(property =>
            {
                // Read-only and write-only properties are skipped. Indexed properties would throw,
                // because they are read with null index arguments.
                if (property.CanWrite && property.CanRead)
                {
                    var value = property.GetValue(obj, null);
                    property.SetValue(obtemp, value, null);
                }
            });
            return obtemp;
        }
    }
}
