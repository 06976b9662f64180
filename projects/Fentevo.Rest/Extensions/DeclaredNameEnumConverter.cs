using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Fentevo.Rest.Extensions;

/// <summary>
/// Reads and writes enums as their names, as JsonStringEnumConverter does, but writes a value that
/// several members share (a member and its aliases, such as TimetableType.AC and Normal) as the
/// member declared first, where JsonStringEnumConverter writes any one of them.
/// </summary>
public sealed class DeclaredNameEnumConverter : JsonConverterFactory
{
    private static readonly JsonStringEnumConverter names = new();

    public override bool CanConvert(Type typeToConvert) => typeToConvert.IsEnum;

    public override JsonConverter CreateConverter(Type typeToConvert, JsonSerializerOptions options) =>
        (JsonConverter)Activator.CreateInstance(typeof(Converter<>).MakeGenericType(typeToConvert), names.CreateConverter(typeToConvert, options));

    private sealed class Converter<T>(JsonConverter inner) : JsonConverter<T> where T : struct, Enum
    {
        private readonly JsonConverter<T> inner = (JsonConverter<T>)inner;

        // GetFields gives the members in the order they are declared; the first of each value wins.
        private readonly Dictionary<T, string> declared = typeof(T).GetFields(BindingFlags.Public | BindingFlags.Static)
            .GroupBy(field => (T)field.GetValue(null)).ToDictionary(group => group.Key, group => group.First().Name);

        public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            inner.Read(ref reader, typeToConvert, options);

        public override T ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
            inner.ReadAsPropertyName(ref reader, typeToConvert, options);

        public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            if (declared.TryGetValue(value, out string name))
                writer.WriteStringValue(name);
            else
                inner.Write(writer, value, options);
        }

        public override void WriteAsPropertyName(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
        {
            if (declared.TryGetValue(value, out string name))
                writer.WritePropertyName(name);
            else
                inner.WriteAsPropertyName(writer, value, options);
        }
    }
}
