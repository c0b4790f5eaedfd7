/*
 * Makes a deep copy of an object by reflection. It creates a new instance of the same runtime
 * type, copies value-type, enum and string properties as they are, and clones every other non-null
 * property value by calling itself again. After the properties, list items are copied into the new
 * list the same way.
 */
using System;

namespace System
{
    public class Utility
    {
        public static object CloneObject(object objSource)
        {
            Type typeSource = objSource.GetType();
            // The runtime type needs a parameterless constructor or Activator throws, and this
            // holds for each nested property value that gets cloned too.
            object objTarget = Activator.CreateInstance(typeSource);
            System.Reflection.PropertyInfo[] propertyinfo = typeSource.GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            foreach (System.Reflection.PropertyInfo property in propertyinfo)
            {
                // Read-only and indexer properties are skipped, so in the copy they keep whatever
                // the constructor set.
                if (property.CanWrite && property.GetIndexParameters().Length == 0)
                {
                    //property.PropertyType.IsValueType方法可以用來判斷一個類型是否為值類型
                    if (property.PropertyType.IsValueType || property.PropertyType.IsEnum || property.PropertyType.Equals(typeof(System.String)))
                    {
                        property.SetValue(objTarget, property.GetValue(objSource, null), null);
                    }
                    else
                    {
                        object objPropertyValue = property.GetValue(objSource, null);
                        if (objPropertyValue == null)
                        {
                            property.SetValue(objTarget, null, null);
                        }
                        else
                        {
                            property.SetValue(objTarget, CloneObject(objPropertyValue), null);
                        }
                    }
                }
            }
            // a list's items are not properties: each is added the way a property value is copied
            if (objSource is System.Collections.IList)
                foreach (object item in (System.Collections.IList)objSource)
                    ((System.Collections.IList)objTarget).Add(item == null || item.GetType().IsValueType || item is String ? item : CloneObject(item));
            return objTarget;
        }
    }
}
