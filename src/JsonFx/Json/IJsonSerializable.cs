namespace JsonFx.Json
{
	/// <summary>
	/// Allows a type to read and write its own JSON representation
	/// </summary>
	public interface IJsonSerializable
	{
		/// <summary>
		/// ReadJson and WriteJson should be inverses, so that an object written by WriteJson reads
		/// back the same.
		/// </summary>
		void ReadJson(JsonReader reader);

		void WriteJson(JsonWriter writer);
	}
}
