/*
 * Serializes decimals to JSON without trailing zeros: a whole value such as 5.00 is written as 5,
 * and a fractional one such as 2.50 as 2.5 with an invariant-culture point, while reading returns
 * the JSON number unchanged.
 */
using System;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Velnerio.Sales
{
    public class DecimalTrimConverter : JsonConverter<decimal>
    {
        public override decimal Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            => reader.GetDecimal();

        public override void Write(Utf8JsonWriter writer, decimal value, JsonSerializerOptions options)
        {
            if (decimal.Truncate(value) == value)
                writer.WriteRawValue(value.ToString("0"), skipInputValidation: false);
            else
                writer.WriteRawValue(value.ToString("0.############################", CultureInfo.InvariantCulture), skipInputValidation: false);
        }
    }
}
