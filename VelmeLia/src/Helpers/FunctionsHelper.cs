/*
 * Extension method on object that reports whether its runtime type is one of the eleven built-in
 * numeric primitives listed below.
 */
using System;

namespace VelmeLia.Helpers
{
    public static class FunctionsHelper
    {
        public static bool IsNumericType(this object o)
        {
            // On null, GetType throws NullReferenceException. An enum yields its underlying type's
            // code, so enum values count as numeric.
            switch (Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.Decimal:
                case TypeCode.Double:
                case TypeCode.Single:
                    return true;

                // Char, Boolean, String and DateTime land here and return false.
                default:
                    return false;
            }
        }
    }
}
