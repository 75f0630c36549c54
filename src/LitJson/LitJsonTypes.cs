/*
 * Holds LitJson helper types: writer-context states, conversion and wrapper-factory callbacks, and
 * member metadata that notes whether a member is a field or a property.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal enum Condition
    {
        InArray = 0,
        InObject = 1,
        NotAProperty = 2,
        Property = 3,
        Value = 4,
    }

    public delegate void ExporterFunc(object obj, JsonWriter writer);

    public delegate object ImporterFunc(object input);

    /// <summary>
    /// IsField shows how to read Info, which may be either a field or a property.
    /// </summary>
    internal struct PropertyMetadata
    {
        public MemberInfo Info;

        public bool IsField;

        public Type Type;
    }

    public delegate IJsonWrapper WrapperFactory();
}
