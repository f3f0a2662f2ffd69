using System.Text.Json;
using System.Text.Json.Serialization;

namespace Obvolix.Attributes;

// A converter for just the Date portion
public class DateOnlyConverter : JsonConverter<DateTime>
{
    private readonly string _format;

    public DateOnlyConverter(string format)
    {
        _format = format;
    }

    /// <summary>
    /// ParseExact throws unless the text matches the format exactly; for example, a single-digit
    /// month fails under "yyyy-MM-dd". Invariant culture keeps reading and writing independent of
    /// the device language.
    /// </summary>
    public override DateTime Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Parses strictly using the configured format
        string? dateString = reader.GetString();
        return DateTime.ParseExact(dateString, _format, System.Globalization.CultureInfo.InvariantCulture);
    }

    public override void Write(Utf8JsonWriter writer, DateTime value, JsonSerializerOptions options)
    {
        // Writes back strictly in the configured format
        writer.WriteStringValue(value.ToString(_format, System.Globalization.CultureInfo.InvariantCulture));
    }
}

// An attribute class you can use directly on your model properties
public class JsonDateOnlyAttribute : JsonConverterAttribute
{
    private readonly string _format;

    /// <summary>
    /// The default format keeps only year, month and day. The time of day is dropped on write and
    /// reads back as midnight.
    /// </summary>
    public JsonDateOnlyAttribute(string format = "yyyy-MM-dd")
    {
        _format = format;
    }

    /// <summary>
    /// Runs per property, so putting the attribute on a property of any other type fails when the
    /// converter is created.
    /// </summary>
    public override JsonConverter CreateConverter(Type typeToConvert)
    {
        if (typeToConvert != typeof(DateTime))
            throw new InvalidOperationException("JsonDateOnlyAttribute can only be applied to DateTime properties.");
        
        return new DateOnlyConverter(_format);
    }
}
