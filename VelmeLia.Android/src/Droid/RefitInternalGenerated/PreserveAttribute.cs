/*
 * Declares an attribute with two public boolean fields that can be placed on classes, structs,
 * enums, constructors, methods, properties, fields, events, interfaces and delegates; it carries
 * no behavior of its own.
 */
using System;

namespace VelmeLia.Droid.RefitInternalGenerated {
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute]
    [AttributeUsageAttribute(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    sealed class PreserveAttribute : System.Attribute {
            // Fields
            public bool AllMembers;
            public bool Conditional;
    }
}
