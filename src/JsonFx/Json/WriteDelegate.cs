/*
 * Generic callback that writes a typed value through a JsonWriter.
 */
namespace JsonFx.Json
{
	public delegate void WriteDelegate<T>(JsonWriter writer, T value);
}
