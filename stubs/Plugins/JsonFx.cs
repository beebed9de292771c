// Stand-in for JsonFx (a JSON library): JsonWriter writes each value as JSON text to a stream through its
// TextWriter; JsonReader reads the values back one at a time and throws at the end of the data. The work is
// handed on to System.Text.Json.
using System;
using System.IO;
using System.Text.Json;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };

		public TextWriter TextWriter { get; private set; }

		public JsonWriter(Stream stream)
		{
			TextWriter = new StreamWriter(stream);
		}

		public void Write(object value)
		{
			TextWriter.Write(JsonSerializer.Serialize(value, value == null ? typeof(object) : value.GetType(), Options));
		}
	}

	public class JsonReader
	{
		readonly byte[] data;
		int offset;

		public JsonReader(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			data = copy.ToArray();
		}

		public T Deserialize<T>()
		{
			Utf8JsonReader reader = new Utf8JsonReader(data.AsSpan(offset), new JsonReaderOptions { AllowMultipleValues = true });
			T value = JsonSerializer.Deserialize<T>(ref reader, JsonWriter.Options);
			offset += (int)reader.BytesConsumed;
			return value;
		}
	}
}
