using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MelmeZo.Helpers;

/// <summary>
/// Reads a uint from JSON leniently; anything unreadable becomes 0.
/// </summary>
class LastCheckConverter : JsonConverter<uint>
{
    public override uint Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {           
        if (reader.TokenType == JsonTokenType.Number)
        {
            // Negative, fractional or too-large numbers give 0 instead of throwing.
            return reader.TryGetUInt32(out uint value) ? value : 0;
        }

        if (reader.TokenType == JsonTokenType.String)
        {
            return uint.TryParse(reader.GetString(), out uint parsed) ? parsed : 0;
        }

        // Handle bool, null or any other kinds of tokens.
        using (JsonDocument.ParseValue(ref reader)) { return 0; }
    }

    public override void Write(Utf8JsonWriter writer, uint value, JsonSerializerOptions options)
    {
        // Written as a string, which Read parses back.
        writer.WriteStringValue(value.ToString());
    }
}
