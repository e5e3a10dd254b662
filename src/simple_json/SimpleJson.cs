/*
 * Declares the shared types of a small JSON reader and writer: value and token kinds, internal
 * parser symbols and conditions, exporter and importer delegates, the IJsonWrapper contract and
 * member metadata. Nothing here holds logic.
 */
#region Using Directives

using System;
using System.Collections;
using System.Reflection;
using System.Collections.Generic;

#endregion

namespace simple_json
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    /// <summary>
    /// Represents the type of a value parsed from Json.
    /// </summary>
    public enum JsonType
	{
		/// <summary>
		/// Default enumerator.
		/// </summary>
		None,
		/// <summary>
		/// Represents Json Objects/Maps/Dictionaries.
		/// </summary>
		Dictionary,
		/// <summary>
		/// Represents Json Arrays/Lists.
		/// </summary>
		Array,
		/// <summary>
		/// Represents Json strings.
		/// </summary>
		String,
		/// <summary>
		/// Represents Json integers.
		/// </summary>
		Int,
		/// <summary>
		/// Represents Json longs.
		/// </summary>
		Long,
		/// <summary>
		/// Represents Json doubles.
		/// </summary>
		Double,
		/// <summary>
		/// Represents Json booleans.
		/// </summary>
		Boolean
	}

    /// <summary>
    /// JsonType names kinds of values; this enum lists reader tokens, including object and array
    /// boundaries, property names and null.
    /// </summary>
    public enum JsonToken
    {
        None,
        ObjectStart,
        PropertyName,
        ObjectEnd,
        ArrayStart,
        ArrayEnd,
        Int,
        Long,
        Double,
        String,
        Boolean,
        Null
    }

    internal enum ParserToken
    {
        /// <summary>
        /// Starting at 65536 puts every parser token above the 16-bit char range, so no token can
        /// equal a character code.
        /// </summary>
        None = 65536,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,
        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,
        End,
        Epsilon
    }

	/// <summary>
	/// Untyped internal form of the public generic exporter below; it writes obj through the given
	/// JsonWriter.
	/// </summary>
	internal delegate void ExporterFunc(object obj, JsonWriter writer);

	public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

	public delegate IJsonWrapper WrapperFactory();

    /// <summary>
    /// A wrapper is both a list and a dictionary, so one value type can hold an array, an object or
    /// a scalar; the Is properties and GetJsonType tell which it holds.
    /// </summary>
    public interface IJsonWrapper :
        IList, ICollection, IDictionary, IEnumerable
    {
        bool IsArray { get; }
        bool IsBoolean { get; }
        bool IsDouble { get; }
        bool IsInt { get; }
        bool IsLong { get; }
        bool IsObject { get; }
        bool IsString { get; }

        bool GetBoolean();
        double GetDouble();
        int GetInt();
        JsonType GetJsonType();
        long GetLong();
        string GetString();

        void SetBoolean(bool val);
        void SetDouble(double val);
        void SetInt(int val);
        void SetJsonType(JsonType type);
        void SetLong(long val);
        void SetString(string val);

        string ToJson();
        void ToJson(JsonWriter writer);
    }

	/// <summary>
	/// IsField tells whether Info describes a field or a property; Type is that member's value
	/// type.
	/// </summary>
	internal struct PropertyMetadata
	{
		public MemberInfo Info;
		public bool       IsField;
		public Type       Type;
	}


    /// <summary>
    /// Converts an input value to another type; the generic form fixes the source and target types.
    /// </summary>
    internal delegate object ImporterFunc(object input);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);
}
